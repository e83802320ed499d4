using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelCreator
{
    static string path = "/Resources/Levels.csv";
    static string pathToSave = "Assets/Resources/Levels/Level{0}.bytes";

    /// <summary>
    /// Turns every CSV row into a .bytes asset under Assets/Resources/Levels, which is the path
    /// TryToLoadWaveSave reads from.
    /// </summary>
    public static void CreateAndSaveLevels()
    {
        StreamReader reader = new StreamReader(Application.dataPath + path);
        string buff;
        while ((buff = reader.ReadLine()) != null)
        {
            Save(CreateSave(buff));
        }
        reader.Close();
    }

    /// <summary>
    /// Returns the row whose ID matches. If none does, it returns the last row read, or null for an
    /// empty file or a last row too short to read.
    /// </summary>
    public LevelSave GetLevelSave(int id)
    {
        StreamReader reader = new StreamReader(Application.dataPath + path);
        string buff;
        LevelSave res = null;
        while ((buff = reader.ReadLine()) != null)
        {
            res = CreateSave(buff);
            if (res != null && res.levelID == id)
                break;
        }
        reader.Close();
        return res;
    }

    /// <summary>
    /// Row format is id:startEnergy:maxStr:duration:p0:p1... with colon separators. Fields that
    /// fail to parse stay 0, priorities past the 23rd are ignored, and a row of fewer than four
    /// fields (a blank line) gives null.
    /// </summary>
    static LevelSave CreateSave(string line)
    {
        LevelSave lSave = new LevelSave();
        string[] tmp = line.Split(':');
        if (tmp.Length < 4)
            return null;
        int.TryParse(tmp[0], out lSave.levelID);
        int.TryParse(tmp[1], out lSave.startEnergy);
        int.TryParse(tmp[2], out lSave.maxStr);
        int.TryParse(tmp[3], out lSave.levelDuration);
        int[] priorities = new int[23];
        for (int i = 4; i < tmp.Length && i - 4 < priorities.Length; i++)
            int.TryParse(tmp[i], out priorities[i - 4]);
        lSave.priorities = priorities;
        return lSave;
    }

    static void Save(LevelSave levelSave)
    {
        if(levelSave != null)
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // OpenOrCreate does not truncate, so a shorter save leaves old bytes at the end of the
            // file.
            FileStream file = new FileStream(System.String.Format(pathToSave, levelSave.levelID), FileMode.OpenOrCreate);
            formatter.Serialize(file, levelSave);
            file.Close();
        } 
    }


}
