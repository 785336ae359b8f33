/*
 * Pairs a booster kind with a quantity.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class Booster
    {
        public enum Type 
        {
            None = -1,
			Sandglass,
			Killer,
            Wild,
            ExtraStep,
            Undo
        }

        /// <summary>
        /// Holds the enum value as an int; with no constructor it starts at 0, which is Sandglass,
        /// not None.
        /// </summary>
        [SerializeField] int _type;
        public int quantity;

        public Type type
        {
            get { return (Type)_type; }
            set { _type = (int)value; }
        }
    }
}
