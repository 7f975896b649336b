/*
 * Plain data holder with string lists of names, kills and deaths for a scoreboard.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreBoardPrimitiveContainer
{
    public List<string> names = new List<string>();
    public List<string> kills = new List<string>();
    public List<string> deaths = new List<string>();
}
