namespace Models
{
    public class MasterData_Enemies : MasterDataTable<MasterData_Enemy>
    {
        /// <summary>
        /// The enemy's figures at the quest's level (10% more per level above 1); null for an unknown enemy.
        /// </summary>
        public static BattleCharacterModel GetBattleEnemyModel(int enemyID, int level)
        {
            var enemy = MonoSingleton<WebModelData>.GetInstance.MasterData.Enemies.Find((MasterData_Enemy x) => x.enemy_id == enemyID);
            if (enemy == null)
            {
                return null;
            }
            float scale = 1f + 0.1f * (level - 1);
            return new BattleCharacterModel
            {
                data_id = enemyID, level = level, model_id = enemy.model_id, name = enemy.name,
                hp = (int)(enemy.hp * scale), atk = (int)(enemy.atk * scale), def = (int)(enemy.def * scale)
            };
        }
    }
}
