using UnityEngine;

/// <summary>
/// A shop preview of an animal, rendered through a ShopItem's camera into texture.
/// </summary>
public class Mannequin : Animal
{
	public Texture texture;

	/// <summary>
	/// Leaves item.mannequin null without a mannequin prefab or a camera.
	/// </summary>
	public static void CreateMannequin(ShopItem item)
	{
		Mannequin prefab = GamePrefabs.Prefabs.mannequin;
		if (prefab == null || item.camera == null)
		{
			return;
		}
		Mannequin mannequin = Instantiate(prefab, item.mannequinTarget);
		RenderTexture renderTexture = new RenderTexture(256, 256, 16);
		mannequin.texture = renderTexture;
		item.camera.targetTexture = renderTexture;
		item.camera.Render();
		item.mannequin = mannequin;
	}
}
