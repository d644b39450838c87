/*
 * One record type serves three server lists; each parser in RobRequest fills only its own fields,
 * and the rest keep their default values.
 */
namespace Casual
{
    public class sufferersData
    {
        public string name { get; set; }
        public int userId { get; set; }
        public int balance { get; set; }
        public int amount { get; set; }
        public int time { get; set; }

        public int status { get; set; }
        public int revengeStatus { get; set; }
    }
}
