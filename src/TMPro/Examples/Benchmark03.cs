/*
 * In Start, creates NumberOfNPC yellow "@" labels at the origin. It uses TextMeshPro components
 * when SpawnType is 0 and legacy TextMesh with TheFont otherwise. The created objects are not kept
 * in any field.
 */
using UnityEngine;


namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {

        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;
        

        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {
            // With NumberOfNPC at 0 or below, nothing is created.
            for (int i = 0; i < NumberOfNPC; i++)
            {

                // Any SpawnType other than 0, negatives included, takes the TextMesh path.
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96f;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // Both the renderer's material and the font come from TheFont, so TheFont must
                    // be assigned whenever SpawnType is not 0.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";

                }

            }


        }


    }
}
