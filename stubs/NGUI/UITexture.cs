// Stand-in for NGUI: UITexture, a widget showing a texture (material, mainTexture and shader are kept).
public class UITexture : UIWidget
{
}
