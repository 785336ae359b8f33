/*
 * A level whose constructor sets the inherited _difficulty to -1.
 */
using Oblarel.Triangle.Models.Json;
using SimpleJSON;
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    public class PuzzleLevel : BaseLevel
    {
        public PuzzleLevel()
        {
            _difficulty = -1;
        }
    }
}
