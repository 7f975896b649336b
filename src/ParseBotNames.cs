/*
 * Loads bot names from the Resources text asset "Text/Names", one per line, and hands out random
 * names while trying to avoid repeats.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParseBotNames : MonoBehaviour
{
	private static string[] lines;

	public static void LoadBotNamesFromFile()
	{
		TextAsset file = (TextAsset)Resources.Load("Text/Names");
		lines = file.text.Split('\n');
	}

	public static string GetUniqueBotName()
	{
		// LoadBotNamesFromFile must run first, since lines is null until then.
		int index = Random.Range(0, lines.Length);
		string name = lines[index];

		int numberOfTries = 0;
		int maxNumberOfTries = 5;

		name = name.Replace("\r", string.Empty);
		// After five redraws the last pick is returned even if it was already used.
		while (returnedNames.Contains(name) && numberOfTries < maxNumberOfTries)
		{
			name = lines[Random.Range(0, lines.Length)].Replace("\r", string.Empty);
			numberOfTries++;
		}
		returnedNames.Add(name);
		return name;
	}

	private static List<string> returnedNames = new List<string>();
}
