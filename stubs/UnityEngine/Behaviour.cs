// Stand-in for the game engine: Behaviour, a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool en = true, on;
		public bool enabled
		{
			get { return en; }
			set
			{
				if (en == value) return;
				en = value;
				EngineHost.Refresh(new Component[] { this });
			}
		}
	}
}
