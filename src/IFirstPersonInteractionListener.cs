/*
 * Callbacks for an object the survivor takes, eats, harvests or destroys, each given the acting
 * survivor.
 */
using MelleLio.Game.Survivor;

public interface IFirstPersonInteractionListener
{
    void OnTake(SurvivorCore survivorInstance);
    void OnEat(SurvivorCore survivorInstance);
    void OnHarvest(SurvivorCore survivorInstance);
    void OnDestruction(SurvivorCore survivorInstance);
}
