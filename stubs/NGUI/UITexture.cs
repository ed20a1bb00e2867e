// Stand-in for NGUI's UITexture: a widget showing a whole texture.
public class UITexture : UIWidget
{
}
