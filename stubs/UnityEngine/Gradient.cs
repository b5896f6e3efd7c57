// Stand-in for the game engine: Gradient (colour and alpha keys blended linearly, clamped at the ends).
namespace UnityEngine
{
	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[System.Serializable] // copied with its owner, as the engine serializes gradients
	public class Gradient
	{
		/// <summary>
		/// These are public arrays, so editing an element changes this gradient; Unity's colorKeys
		/// and alphaKeys properties return copies.
		/// </summary>
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = colorKeys.Length, i = 0;
			if (n > 0)
			{
				while (i < n && colorKeys[i].time < time) i++;
				c = i == 0 ? colorKeys[0].color : i == n ? colorKeys[n - 1].color
					: Color.Lerp(colorKeys[i - 1].color, colorKeys[i].color, (time - colorKeys[i - 1].time) / (colorKeys[i].time - colorKeys[i - 1].time));
			}
			n = alphaKeys.Length; i = 0;
			if (n > 0)
			{
				while (i < n && alphaKeys[i].time < time) i++;
				c.a = i == 0 ? alphaKeys[0].alpha : i == n ? alphaKeys[n - 1].alpha
					: Mathf.Lerp(alphaKeys[i - 1].alpha, alphaKeys[i].alpha, (time - alphaKeys[i - 1].time) / (alphaKeys[i].time - alphaKeys[i - 1].time));
			}
			return c;
		}
	}
}
