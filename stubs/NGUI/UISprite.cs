// Stand-in for the NGUI library: UISprite, a widget showing one named sprite of an atlas.
public class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas;
}
