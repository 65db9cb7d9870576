/*
 * The three states of a fire: idle, burning and burned out.
 */
namespace MelleLio.Game.Mechanics.Interactables
{
    public enum FireState
    {
        IDLE,
        BURNING,
        BURNED_OUT
    }
}
