/*
 * Difficulty levels spaced by 100 around Basic at 0, which is the default.
 */
namespace Mathematics.Knowledges
{
    public enum DifficultyLevelsDto
    {
        Easy = -100,
        Basic = 0,
        Hard = 100
    }
}
