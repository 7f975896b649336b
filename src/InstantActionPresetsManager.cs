/*
 * Saves, lists and deletes instant-action presets as JSON text files in a savedPresets folder
 * under Application.persistentDataPath. SavePreset creates the folder on demand and names the file
 * after the preset. LoadAllPresets first collects every .txt file name, then parses each file into
 * a new InstantActionPreset, skipping files JsonUtility rejects. DeleteAllPresets removes those
 * files and then the folder.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// This attribute applies to the manager class below, not to InstantActionPreset.
/// </summary>
[System.Serializable]


public class InstantActionPresetsManager : MonoBehaviour
{
  
    /// <summary>
    /// Checks only whether the presets folder exists; an empty folder still returns true.
    /// </summary>
    public bool IsSaveFile(){
        return Directory.Exists(Application.persistentDataPath + "/savedPresets");
    }

    public void SavePreset(string presetName, InstantActionPreset settings){
        if (!IsSaveFile()) {
               Directory.CreateDirectory(Application.persistentDataPath + "/savedPresets");
        }
        var json = JsonUtility.ToJson(settings);
        // The preset name becomes the file name, so saving with an existing name overwrites that
        // preset. Characters a file name cannot hold, path separators among them, become '_', so
        // the file stays in the presets folder.
        File.WriteAllText(Application.persistentDataPath + "/savedPresets/"+string.Join("_", presetName.Split(Path.GetInvalidFileNameChars()))+".txt", json);
    }

    //Load all the presets
    public List<InstantActionPreset> LoadAllPresets(){
           
        List<string> names = new List<string>();
        if(IsSaveFile())
        {
            DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath + "/savedPresets");
            FileInfo[] fileInfo = info.GetFiles("*.txt");
            foreach (FileInfo file in fileInfo)
            {
                names.Add(file.Name);
            }
        }  

        List<InstantActionPreset> presets = new List<InstantActionPreset>();
        foreach(var name in names){
            
            // Checked again for each file, so a folder or file removed between listing and reading
            // is skipped instead of throwing.
            if(IsSaveFile()){
                if(File.Exists(Application.persistentDataPath + "/savedPresets/"+name))
                {
                    // A fresh instance per file, so fields missing from one file keep their
                    // defaults rather than values from the previous file.
                    InstantActionPreset settings = new InstantActionPreset();
                    try {
                        JsonUtility.FromJsonOverwrite(File.ReadAllText(Application.persistentDataPath + "/savedPresets/"+name), settings);
                    } catch (ArgumentException) {
                        continue;
                    }
                    presets.Add(settings);
                }
            }
        }
        // Empty when the folder does not exist.
        return presets;
    }

    public void DeleteAllPresets(){
        List<string> names = new List<string>();
        if(IsSaveFile())
        {
            DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath + "/savedPresets");
            FileInfo[] fileInfo = info.GetFiles("*.txt");
            foreach (FileInfo file in fileInfo)
            {
                file.Delete();
            }
            // A non-recursive Directory.Delete only succeeds on an empty folder, so the .txt files
            // are removed first; any other file left in the folder makes this throw.
            Directory.Delete(Application.persistentDataPath + "/savedPresets");
        }  
    }
}
