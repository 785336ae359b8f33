/*
 * Plain data for a component, with public fields and an id backed by a serialized private field.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class CustomComponent
    {
        public enum Type { None = -1, Illustration, Dot, UserInterface, BGM, SFX }

        public CustomComponent()
        {

        }

        [SerializeField] string _id;
        /// <summary>
        /// Holds a Type value as an int, for example 2 for UserInterface.
        /// </summary>
        public int type;
        public string thumbnail;
        public string subject;
        public string creator;
        public int currency;
        public int cost;
        public string config;
        /// <summary>
        /// Defaults to int.MaxValue, so any order that is set explicitly is lower or equal.
        /// </summary>
        public int order = int.MaxValue;

        public string id 
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
