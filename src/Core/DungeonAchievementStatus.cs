/*
 * Dungeon achievement states valued 0 to 2: NotComplete, Complete, AlreadyCompleted.
 */
namespace Core
{
    public enum DungeonAchievementStatus
    {
        NotComplete,
        Complete,
        AlreadyCompleted,
    }
}
