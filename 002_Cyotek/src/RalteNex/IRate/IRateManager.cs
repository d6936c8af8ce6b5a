/*
 * Lazily created single instance behind current; TryShow and Show have empty bodies and do
 * nothing.
 */
using UnityEngine;

namespace RalteNex.IRate
{
	public sealed class IRateManager
	{
		private static IRateManager _current = null;

		private IRateManager()
		{
		}

		public static IRateManager current
		{
			get { return _current ?? (_current = new IRateManager()); }
		}

		public void TryShow()
		{
		}

		public void Show()
		{
		}
	}
}
