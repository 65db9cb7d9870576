/*
 * Pairs a cutscene with the listener that issued it. Both values are set only by the constructor.
 */
using MelleLio.Game.UI;
using UnityEngine;

public class CutsceneQueueMember
{
    public Cutscene Cutscene { get; private set; }
    public ICutsceneListener Issuer { get; private set; }
    
    public CutsceneQueueMember(Cutscene cutscene, ICutsceneListener issuer)
    {
        this.Cutscene = cutscene;
        Issuer = issuer;
    }
}
