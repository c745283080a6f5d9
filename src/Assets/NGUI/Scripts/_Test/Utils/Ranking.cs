/*
 * Plain data for one leaderboard row. The constructor sets position and score to zero, the name
 * and appearance list to empty, and gender to male.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ranking
{
    public int position;
    public string name;
    public List<int> appareance_sets;
    public Gender gender;
    public int score;

    public Ranking()
    {
        position = 0;
        name = string.Empty;
        appareance_sets = new List<int>();
        gender = Gender.MALE;
        score = 0;
    }
}
