/*
 * Pairs a trait kind with a level.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class Trait
    {
        public enum Type
        {
            None = -1,
			ExtraTime,
			BonusDuration,
			BonusChance,
			KillerChance,
			WildChance,
			TriangleScaleUp,
			TrianglePointMultiplier
        }

        /// <summary>
        /// Holds the Type as an int; with no constructor it starts at 0, which is ExtraTime, rather
        /// than None (-1).
        /// </summary>
        [SerializeField] int _type;
        public int level;

        public Type type
        {
            get { return (Type)_type; }
            set { _type = (int)value; }
        }
    }
}
