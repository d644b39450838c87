/*
 * Tracks how much of one level goal remains, starting from and resetting to the amount in its
 * data.
 */
namespace FruitSwipeMatch3Kit
{
    public class LevelGoal : IRestartable
    {
        public bool IsCompleted => amount == 0;
        public LevelGoalData Data => data;
        private readonly LevelGoalData data;
        public GoalType Type => data.Type;
        public int Amount => amount;
        private int amount;

        public LevelGoal(LevelGoalData goalData)
        {
            data = goalData;
            amount = data.Amount;
        }

        public void UpdateAmount(int diff)
        {
            amount += diff;
            // Clamped at zero, so overshooting still completes the goal: 3 with a diff of -5 gives
            // 0.
            if (amount < 0) amount = 0;
        }

        public void OnGameRestarted()
        {
            amount = data.Amount;
        }
    }
}
