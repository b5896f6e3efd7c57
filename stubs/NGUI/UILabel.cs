// Stand-in for the NGUI library: UILabel, a text widget.
public class UILabel : UIWidget
{
	public string text = "";
}
