using UnityEngine;

public class PickImage : MonoBehaviour
{
	/// <summary>
	/// The path is null when nothing is picked. maxSize caps the loaded texture's size.
	/// </summary>
	public void PickImageMy(int maxSize)
	{
		NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
		{
			Debug.Log("Image path: " + path);
			if (path != null)
			{
				// Create Texture from selected image
				Texture2D texture = NativeGallery.LoadImageAtPath(path, maxSize, true,true,false);
				if (texture == null)
				{
					Debug.Log("Couldn't load texture from " + path);
					return;
				}

				GameObject quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
				quad.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 5;
				quad.transform.forward = -Camera.main.transform.forward;
				// Width stays 1 and height follows the image aspect. For example, an 800x600 image
				// gives a height of 0.75.
				quad.transform.localScale = new Vector3(1f, texture.height / (float)texture.width, 1f);

				Material material = quad.GetComponent<Renderer>().material;
				if (!material.shader.isSupported) // Horrible hack 
					material.shader = Shader.Find("Legacy Shaders/Diffuse");
				material.mainTexture = texture;

				// The image is shown for five seconds only.
				Destroy(quad, 5f);

				// If a procedural texture is not destroyed manually, 
				// it will only be freed after a scene change
				Destroy(texture, 5f);
			}
		}, "Select a PNG image", "image/png", maxSize);

		// Only the permission result is available here. The picked image arrives in the callback.
		Debug.Log("Permission result: " + permission);
	}
}
