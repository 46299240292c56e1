/*
 * Saves a Texture2D under Application.persistentDataPath as JPG bytes, with a small sidecar file
 * holding its width and height, and loads the pair back into a new texture. PersistImage and
 * LoadImage must agree on the file name, the sidecar suffix and the order of the stored integers.
 * Both methods catch every exception and only log it, so a failed save is silent and a failed load
 * returns null.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace Assets.Scripts.Utility
{
    [System.Serializable]
    public class InfoImage
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    class PersistentFiles
    {
        /// <summary>
        /// Suffix added to the image file name to form the sidecar name, e.g. userData.img becomes
        /// userData.img.ifno.
        /// </summary>
        public static string extInfo = ".ifno";

        #region Images
        /// <summary>
        /// Persist the image.
        /// </summary>
        /// <param name="data">The picture, saved as JPG</param>
        /// <param name="path">e.g. /ImageData/</param>
        /// <param name="name">e.g. userData.img</param>
        /// <param name="info">Image information</param>
        public static void PersistImage(Texture2D data, string path, string name, InfoImage info)
        {
            try
            {
                var actPath = Application.persistentDataPath + path;
                var dir = new DirectoryInfo(actPath);

                var actFile = actPath + "/" + name;

                if (!File.Exists(actPath))
                {
                    dir.Create();
                }

                // Any existing file with this name is replaced by the new JPG bytes.
                File.WriteAllBytes(actFile, data.EncodeToJPG());

                //Save file info
                using (BinaryWriter writer = new BinaryWriter(File.Create(actFile + extInfo)))
                {
                    writer.Write(info.width);
                    writer.Write(info.height);
                }

                Debug.Log("User data saved");
            }
            catch (System.Exception ex)
            {
                Debug.Log("Erroron saving: " + ex.Message);
            }

        }

        /// <summary>
        /// Loads the image.
        /// </summary>
        /// <returns>Texture2D.</returns>
        /// <param name="path">e.g. /ImageData/</param>
        /// <param name="name">e.g. userData.img</param>
        public static Texture2D LoadImage(string path, string name)
        {

            try
            {
                InfoImage info;
                var actPath = Application.persistentDataPath + path;
                var actFile = actPath + "/" + name;

                //Load information file
                if (!File.Exists(actFile + extInfo))
                {
                    return null;
                }

                using (BinaryReader reader = new BinaryReader(File.Open(actFile + extInfo, FileMode.Open)))
                {
                    info = new InfoImage();
                    info.width = reader.ReadInt32();
                    info.height = reader.ReadInt32();
                }

                //Load image file
                if (!File.Exists(actFile))
                {
                    return null;
                }

                byte[] bytes = File.ReadAllBytes(actFile);
                // The texture starts at the stored size before the JPG bytes are decoded into it.
                Texture2D texture = new Texture2D(info.width, info.height);
                texture.LoadImage(bytes);

                return texture;

            }
            catch (System.Exception ex)
            {
                Debug.Log("Error on loading: " + ex.Message);
                return null;
            }
        }
        #endregion


    }
}
