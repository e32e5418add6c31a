namespace Core.VO
{
	/// <summary>
	/// None is an empty placeholder achievement.
	/// </summary>
	public enum AchievementStatus
	{
		None,
		NotAchieved,
		Achieved,
		Received
	}
}
