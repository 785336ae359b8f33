/*
 * Contract for views that can be closed and disposed.
 */
using UnityEngine;

namespace Oblarel.Triangle
{
    public interface IView
    {
        void Close();
        void Dispose();
    }
}
