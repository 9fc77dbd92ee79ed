/*
 * Player boards show their ships; Opponent boards hide them and take clicks.
 */
namespace Evvodex.BattleshipSL
{
    public enum BoardMode
    {
        Player,
        Opponent
    }
}
