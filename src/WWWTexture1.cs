using UnityEngine;

/// <summary>
/// The house banner shown on a stage. A tap on DialogStageBanner opens BannerUrl, the address set
/// on the banner in the scene.
/// </summary>
public class WWWTexture1 : MonoBehaviour
{
	public string BannerUrl;
}
