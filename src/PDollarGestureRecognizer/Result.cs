/*
 * Pairs a gesture class name with its recognition score.
 */
using UnityEngine;

namespace PDollarGestureRecognizer
{
	public struct Result
	{
		public string GestureClass;
		public float Score;
	}
}
