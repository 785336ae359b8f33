/*
 * Serializable holder for a single error string.
 */
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class ErrorMessage
    {
        public ErrorMessage()
        {

        }

        [SerializeField] public string error;
    }
}
