/// <summary>
/// Serializable inspector data: a named texture, and a world's background textures, steticObjects,
/// enemies, distractors and ball.
/// </summary>
[System.Serializable]
public class Fondos
{
	public UnityEngine.Texture sprite;
	public string nombre;
}

[System.Serializable]
public class Mundos
{
	public UnityEngine.Texture[] fondos;
	public UnityEngine.GameObject[] steticObjects;
	public UnityEngine.GameObject[] enemies;
	public UnityEngine.GameObject[] distractors;
	public UnityEngine.GameObject ball;
}
