// Stand-in for Rewired's PlayerSaveData and ControllerMapSaveData: the player's controller maps, for the game to write out.
using System.Collections.Generic;

namespace Rewired
{
    public class PlayerSaveData
    {
        internal PlayerSaveData(List<ControllerMapSaveData> maps)
        {
            AllControllerMapSaveData = maps;
        }

        public IEnumerable<ControllerMapSaveData> AllControllerMapSaveData { get; }
    }

    public class ControllerMapSaveData
    {
        internal ControllerMapSaveData(Controller controller, ControllerMap map)
        {
            this.controller = controller;
            this.map = map;
        }

        public Controller controller { get; }
        public ControllerMap map { get; }

        public ControllerType controllerType
        {
            get { return map.controllerType; }
        }
    }
}
