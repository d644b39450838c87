/*
 * Counts down the player's remaining moves and shows the count on screen. Initialize sets the
 * count and finds the label. Each update that sees match events destroys them, lowers the count by
 * one (never below zero) and refreshes the label.
 */
using TMPro;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace FruitSwipeMatch3Kit
{
    public class UpdateRemainingMovesUiSystem : ComponentSystem
    {
        TextMeshProUGUI label;

        int numRemainingMoves;

        public int NumRemainingMoves => numRemainingMoves;

        protected override void OnCreate()
        {
            // Starts disabled; OnUpdate writes to label, which only Initialize assigns.
            base.Enabled = false;
        }
        protected override void OnUpdate()
        {
            bool matchHappened = false;

            //Destroy all MatchHappenedEvent entities and read out if any
            Entities.WithAll<MatchHappenedEvent>().ForEach(entity =>
            {
                PostUpdateCommands.DestroyEntity(entity);
                matchHappened = true;
            });

            if (matchHappened)
            {
                // Several match events in one frame still cost a single move, e.g. 3 events turn 5
                // into 4.
                numRemainingMoves--;

                if (numRemainingMoves < 0)
                {
                    numRemainingMoves = 0;
                }

                label.text = numRemainingMoves.ToString();
            }

        }

        public int GetLeftMoves()
        {
            return numRemainingMoves;
        }

        public void Initialize(int moves)
        {
            numRemainingMoves = moves;
            label = GameObject.Find("MovesCanvas/MovesLeftBanner/AmountLabel").GetComponent<TextMeshProUGUI>();
            label.text = numRemainingMoves.ToString();
        }
    }

}
