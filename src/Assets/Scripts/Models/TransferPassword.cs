/*
 * Holds an account number and a password as public serialized string fields.
 */
using UnityEngine;

namespace Oblarel.Triangle.Models
{
    [System.Serializable]
    public class TransferPassword
    {
        public TransferPassword()
        {
            
        }
        
        [SerializeField] public string accountNo;
        [SerializeField] public string password;
    }
}
