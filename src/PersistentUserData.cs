using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Stores UserData with BinaryFormatter in one file, Solnetro.dat, under persistentDataPath;
/// UserData must therefore be serializable.
/// </summary>
public class PersistentUserData
{
    // Save the UserData
    public static void SaveUserData(UserData data)
    {
        // Failures are only logged. File.Create truncates any existing file first, so a failed
        // Serialize can leave a partial file behind.
        try {
            // Create a new instance of BinaryFormatter (using the .NET library)
            BinaryFormatter bf = new BinaryFormatter();
            // Crete a new Stream
            // Application.persistentDataPath: unity method for get the path where save the data
            // The using block closes the stream even when Serialize throws
            using (FileStream file = File.Create(Application.persistentDataPath + "/Solnetro.dat"))
            {
                // Serialize and save the file
                bf.Serialize(file, data);
                // Close the stream
                file.Close();
            }
            Debug.Log("User data saved");
        } catch ( System.Exception ex) {
            Debug.Log("Erroron saving: " + ex.Message);
        }
            
    }

    /// <summary>
    /// Load the UserData
    /// </summary>
    /// <returns>
    /// UserData
    /// </returns>
    public static UserData LoadUserData()
    {
        // A missing or unreadable file yields a freshly constructed UserData, so callers get
        // defaults rather than an exception.
        UserData data = new UserData();
        try {
            // Load the file if exists
            if (File.Exists(Application.persistentDataPath + "/Solnetro.dat"))
            {
                // Create a new instance of BinaryFormatter
                BinaryFormatter bf = new BinaryFormatter();
                // Open the stream
                // The using block closes the stream even when Deserialize throws
                using (FileStream file = File.Open(Application.persistentDataPath + "/Solnetro.dat", FileMode.Open))
                {
                    // deserialize and get the file
                    data = (UserData)bf.Deserialize(file);
                    // Close the stream
                    file.Close();
                }
                Debug.Log("User data loaded");
            }
        } catch (System.Exception ex) {
            Debug.Log("Error on loading: " + ex.Message);
        }

        return data; 
    }
}
