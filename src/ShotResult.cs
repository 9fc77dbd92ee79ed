/*
 * Outcomes of Board.Shoot; RepeatShot means the cell was already fired at.
 */
namespace Evvodex.BattleshipSL
{
    public enum ShotResult
    {
        RepeatShot,
        Missed,
        Hit,
        Sunken
    }
}
