// Stand-in for InControl's InputManager: only its OnSetup event, which nothing here raises (no InControl manager runs).
using System;

namespace InControl
{
	public static class InputManager
	{
		public static event Action OnSetup;
	}
}
