/*
 * Serializable user record with best score and difficulty, login credentials and school placement;
 * grade defaults to 3, class and number to -1.
 */
namespace Zensator.DreamMagicBattle
{
	[System.Serializable]
	public class FmNetData_User : FmNetData
	{
		public int HighScore = 0;
		public int TopDifficulty = 0;

		public string UserId = "";
		public string Password = "";
		public string School = "";
		public int Grade = 3; //학년
		public int Class = -1; // 반
		public string Name = "";
		public int Number = -1; // 번호
		public string MyTeacher = "";
	};
    
}//namespace
