/*
 * Keeps a single integer, the save field, in a binary file in the persistent data folder and reads
 * it back. LoadGame sets the value to zero when no file exists yet.
 */
using UnityEngine;
using System.IO;

public class SaveLoadManager : MonoBehaviour
{
    private string filePath;
    public int save;

    void Start()
    {
        // SaveGame and LoadGame need Start to have run first, because it sets this path.
        filePath = Application.persistentDataPath + "/save.NSsave"; // Определение пути файла сохранения
    }

    public void SaveGame()
    {
        FileStream file = new FileStream(filePath, FileMode.Create);  
        BinaryWriter writer = new BinaryWriter(file);

        writer.Write(save);
        writer.Flush();
        file.Close();
    }

    public void LoadGame()
    {
        if (File.Exists(filePath))
        {
            FileStream file = new FileStream(filePath, FileMode.Open);
            BinaryReader reader = new BinaryReader(file);
            save = reader.ReadInt32();
            file.Close();
        }
        else
        {
            save = 0;
        }
    }
}
