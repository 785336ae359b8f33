using UnityEngine;
using System;

namespace Oblarel.Triangle.Data.Json
{
	/// <summary>
	/// JavaScript json 라이브러리에서 사용하는 배열 구조를 데이터로 바꾸는 클래스
	/// </summary>
	[Serializable]
	public class Array<T>
	{
		#region Members
		/// <summary>
		/// JsonUtility maps this field by name, so the JSON must carry its items under "_array".
		/// </summary>
		[SerializeField]
		private T[] _array;
		#endregion

		#region Properties
		public T this[int _index]
		{
			get
			{
				return _array[_index];
			}
		}

		public int Length
		{
			get
			{
				return _array.Length;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Returns the stored array itself, not a copy.
		/// </summary>
		public T[] ToArray()
		{
			return _array;
		}
		#endregion
	}
}
