/*
 * One enemy row holding the base hp, atk and def that MasterData_Enemies scales by quest level.
 */
namespace Models
{
    public class MasterData_Enemy : WebModelBase
    {
        public int enemy_id { get; set; }

        public int model_id { get; set; }

        public string name { get; set; }

        public int hp { get; set; }

        public int atk { get; set; }

        public int def { get; set; }
    }
}
