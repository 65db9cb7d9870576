// Stand-in for Rewired's ControllerMap: one controller's key-to-action bindings in a map category, with a JSON round trip of its own format.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Rewired
{
    public class ControllerMap
    {
        private static int nextElementMapId;
        private readonly List<ActionElementMap> elementMaps = new List<ActionElementMap>();

        internal ControllerMap(ControllerType controllerType, int controllerId, int categoryId, string categoryName, int layoutId)
        {
            this.controllerType = controllerType;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.categoryName = categoryName;
            this.layoutId = layoutId;
            enabled = true;
        }

        public ControllerType controllerType { get; }
        internal int controllerId { get; }
        internal int categoryId { get; }
        internal string categoryName { get; }
        internal int layoutId { get; }
        internal bool enabled { get; set; }
        internal IEnumerable<ActionElementMap> AllElementMaps { get { return elementMaps; } }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return elementMaps.Where(x => x.actionId == actionId).ToList();
        }

        public ActionElementMap GetElementMap(int elementMapId)
        {
            return elementMaps.Find(x => x.id == elementMapId);
        }

        public void DeleteElementMapsWithAction(int actionId)
        {
            elementMaps.RemoveAll(x => x.actionId == actionId);
        }

        public string ToJsonString()
        {
            JsonArray elements = new JsonArray();
            foreach (ActionElementMap elementMap in elementMaps)
            {
                // Actions are written by name, not id, because ids are only positions in the table
                // given to ReInput.Configure, so a saved file still loads after that table is
                // reordered.
                elements.Add(new JsonObject
                {
                    ["action"] = ReInput.mapping.GetAction(elementMap.actionId).name,
                    ["key"] = elementMap.keyCode.ToString(),
                    ["range"] = elementMap.axisContribution.ToString()
                });
            }
            JsonObject root = new JsonObject
            {
                ["controllerType"] = controllerType.ToString(),
                ["categoryId"] = categoryId,
                ["categoryName"] = categoryName,
                ["layoutId"] = layoutId,
                ["elements"] = elements
            };
            return root.ToJsonString();
        }

        /// <summary>
        /// A file for the other device type is refused before the current bindings are cleared;
        /// entries naming an action that is no longer configured are dropped, and a key or range
        /// name that is not an enum member makes Enum.Parse throw.
        /// </summary>
        internal void LoadJson(string json)
        {
            JsonNode root = JsonNode.Parse(json);
            if ((string)root["controllerType"] != controllerType.ToString())
            {
                throw new FormatException("The bindings are for a " + (string)root["controllerType"] + " map, not a " + controllerType + " map.");
            }
            elementMaps.Clear();
            foreach (JsonNode element in root["elements"].AsArray())
            {
                InputAction action = ReInput.mapping.GetAction((string)element["action"]);
                if (action != null)
                {
                    Add(action.id, Enum.Parse<KeyCode>((string)element["key"]), Enum.Parse<AxisRange>((string)element["range"]));
                }
            }
        }

        internal static void ReadHeader(string json, out int categoryId, out string categoryName, out int layoutId)
        {
            JsonNode root = JsonNode.Parse(json);
            categoryId = (int)root["categoryId"];
            categoryName = (string)root["categoryName"];
            layoutId = (int)root["layoutId"];
        }

        internal ActionElementMap Add(int actionId, KeyCode keyCode, AxisRange axisContribution)
        {
            ActionElementMap elementMap = new ActionElementMap(nextElementMapId++, this, actionId, keyCode, axisContribution);
            elementMaps.Add(elementMap);
            return elementMap;
        }

        internal void Clear()
        {
            elementMaps.Clear();
        }
    }

    public class ActionElementMap
    {
        internal ActionElementMap(int id, ControllerMap controllerMap, int actionId, KeyCode keyCode, AxisRange axisContribution)
        {
            this.id = id;
            this.controllerMap = controllerMap;
            this.actionId = actionId;
            this.keyCode = keyCode;
            this.axisContribution = axisContribution;
        }

        public int id { get; }
        public int actionId { get; internal set; }
        public ControllerMap controllerMap { get; }
        internal KeyCode keyCode { get; set; }
        internal AxisRange axisContribution { get; set; }

        public string elementIdentifierName
        {
            get { return KeyName(keyCode); }
        }

        public bool ShowInField(AxisRange range)
        {
            return range == axisContribution;
        }

        /// <summary>
        /// Builds the name from the KeyCode's enum name, where Rewired takes it from the
        /// controller's element definitions: Alpha1 gives "1", Mouse2 gives "Mouse Button 3",
        /// LeftShift gives "Left Shift" and F10 stays "F10", since a space goes in only before a
        /// capital that follows a non-capital.
        /// </summary>
        private static string KeyName(KeyCode key)
        {
            string name = key.ToString();
            if (key == StandInDevice.MouseWheel)
            {
                return "Mouse Wheel";
            }
            if (name == "Mouse0")
            {
                return "Left Mouse Button";
            }
            if (name == "Mouse1")
            {
                return "Right Mouse Button";
            }
            if (name.StartsWith("Mouse") && int.TryParse(name.Substring(5), out int button))
            {
                return "Mouse Button " + (button + 1);
            }
            if (name.StartsWith("Alpha"))
            {
                return name.Substring(5);
            }
            System.Text.StringBuilder spaced = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    spaced.Append(' ');
                }
                spaced.Append(name[i]);
            }
            return spaced.ToString();
        }
    }
}
