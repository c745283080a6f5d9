/*
 * Holds the glossary fetched from the server as DictionaryWord entries, together with the distinct
 * missions and categories it contains, and answers filtered lookups over it. RequestDictionary
 * saves an optional callback and calls Server.GetGlossary. The success or failure handler,
 * subscribed only while the component is enabled, runs that callback once and clears it. The
 * object survives scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class DictionaryManager : Singleton<DictionaryManager>
{
    List<DictionaryWord> dictionaryWordList;
    /// <summary>
    /// Distinct values gathered from every row. The mission and category lists are sorted ascending
    /// once loading finishes.
    /// </summary>
    public List<char> dictionaryAlphabetList;
    public List<int> dictionaryMissionList;
    public List<string> dictionaryCategoryList;

    /// <summary>
    /// A one-shot callback. A new request replaces any callback still pending, and it is cleared
    /// after it fires.
    /// </summary>
    event System.Action completedCallback;

    public List<DictionaryWord> DictionaryWordList
    {
        get { return dictionaryWordList; }
    }

    public List<char> DictionaryAlphabetList
    {
        get { return dictionaryAlphabetList; }
    }

    public List<int> DictionaryMissionList
    {
        get { return dictionaryMissionList; }
    }

    public List<string> DictionaryCategoryList
    {
        get { return dictionaryCategoryList; }
    }


    void Awake()
    {
        DontDestroyOnLoad(this);

        dictionaryWordList = new List<DictionaryWord>();
        dictionaryAlphabetList = new List<char>();
        dictionaryMissionList = new List<int>();
        dictionaryCategoryList = new List<string>();

        completedCallback = null;
    }

    /// <summary>
    /// A response that arrives while this component is disabled is not handled.
    /// </summary>
    void OnEnable()
    {
        Server.getGlossarySuccess += OnGetSuccess;
        Server.getGlossaryFailed += OnGetFailed;
    }

    void OnDisable()
    {
        Server.getGlossarySuccess -= OnGetSuccess;
        Server.getGlossaryFailed -= OnGetFailed;
    }

    /// <summary>
    /// Rebuilds every list from scratch. Each row must have missions, categories, audios, word,
    /// description, locked and practiced. A missing key or a wrong type makes a cast or lookup
    /// throw.
    /// </summary>
    void OnGetSuccess(string result)
    {
        dictionaryWordList.Clear();
        dictionaryAlphabetList.Clear();
        dictionaryMissionList.Clear();
        dictionaryCategoryList.Clear();

        var dict = MiniJSON.Json.Deserialize(result) as IDictionary;
        IList glossary = (IList)dict["glossary"];

        foreach (IDictionary row in glossary)
        {
            IList missionsId = (IList)row["missions"];

            List<int> missionList = new List<int>();
            for (int l = 0; l < missionsId.Count; l++)
            {
                // Convert.ToInt32 accepts whichever numeric type MiniJSON produced for the number.
                int missionId = System.Convert.ToInt32(missionsId[l]);
                missionList.Add(missionId);

                // Mission IDs are de-duplicated on the way in. For example, rows with [2,1] and
                // [1,3] give [2,1,3], which becomes [1,2,3] after the sort.
                if (!dictionaryMissionList.Contains(missionId))
                {
                    dictionaryMissionList.Add(missionId);
                }
            }

            // CATEGORIES
            IList categories = (IList)row["categories"];

            List<string> categoryList = new List<string>();
            for (int l = 0; l < categories.Count; l++)
            {
                string category = (string)categories[l];
                categoryList.Add(category);

                if (!dictionaryCategoryList.Contains(category))
                {
                    dictionaryCategoryList.Add(category);
                }
            }

            IList audio = (IList)row["audios"];

            // Only the first audio entry is kept, so an empty audios list throws here.
            DictionaryWord word = new DictionaryWord((string)row["word"], (string)row["description"], 
                (string)audio[0], (bool)row["locked"], (bool)row["practiced"], missionList, categoryList);

            dictionaryWordList.Add(word);
            if (word.practiced)
            {
                Debug.Log("WORD: " + word.word);
            }

            char c = word.word.ToUpper()[0];
            // Alphabet
            dictionaryAlphabetList.Clear();
            // The result is always the fixed letters A to Z. With an empty glossary the list stays
            // empty, because it is only filled inside the row loop.
            dictionaryAlphabetList.Add('A');
            dictionaryAlphabetList.Add('B');
            dictionaryAlphabetList.Add('C');
            dictionaryAlphabetList.Add('D');
            dictionaryAlphabetList.Add('E');
            dictionaryAlphabetList.Add('F');
            dictionaryAlphabetList.Add('G');
            dictionaryAlphabetList.Add('H');
            dictionaryAlphabetList.Add('I');
            dictionaryAlphabetList.Add('J');
            dictionaryAlphabetList.Add('K');
            dictionaryAlphabetList.Add('L');
            dictionaryAlphabetList.Add('M');
            dictionaryAlphabetList.Add('N');
            dictionaryAlphabetList.Add('O');
            dictionaryAlphabetList.Add('P');
            dictionaryAlphabetList.Add('Q');
            dictionaryAlphabetList.Add('R');
            dictionaryAlphabetList.Add('S');
            dictionaryAlphabetList.Add('T');
            dictionaryAlphabetList.Add('U');
            dictionaryAlphabetList.Add('V');
            dictionaryAlphabetList.Add('W');
            dictionaryAlphabetList.Add('X');
            dictionaryAlphabetList.Add('Y');
            dictionaryAlphabetList.Add('Z');
        }
        dictionaryMissionList.Sort();
        dictionaryCategoryList.Sort();

        // The callback runs after sorting, so callers see the finished lists.
        if (completedCallback != null)
        {
            completedCallback();
            completedCallback = null;
        }
    }

    /// <summary>
    /// A failure still releases the waiting caller, and the lists keep whatever the last successful
    /// load left in them.
    /// </summary>
    void OnGetFailed(int errorCode, string result)
    {
        Debug.Log("GLOSSARY FAILED: " + errorCode + " " + result);
        if (completedCallback != null)
        {
            completedCallback();
            completedCallback = null;
        }
    }

    public void RequestDictionary()
    {
        // Clears any earlier callback so a stale one cannot fire for this request.
        completedCallback = null;
        Server.GetGlossary();
    }

    public void RequestDictionary(System.Action callback)
    {
        completedCallback = callback;
        Server.GetGlossary();
    }

    /// <summary>
    /// The match ignores case and uses the current culture. For example, "b" matches both "Bread"
    /// and "bee", and an empty string matches every word. The results are sorted by CompareTo.
    /// </summary>
    public List<DictionaryWord> GetDictionaryByAlphabet(string start)
    {
        List<DictionaryWord> byAlpha = new List<DictionaryWord>();

        foreach (DictionaryWord d in dictionaryWordList)
        {
            if (d.word.StartsWith(start, true, null))
            {
                byAlpha.Add(d);
            }
        }
        byAlpha.Sort((dw1, dw2) => dw1.word.CompareTo(dw2.word));

        return byAlpha;
    }

    /// <summary>
    /// A word listed under several missions appears in each of those missions' results.
    /// </summary>
    public List<DictionaryWord> GetDictionaryByMission(int mission)
    {
        List<DictionaryWord> byMission = dictionaryWordList.Where(x => x.missionList.Contains(mission)).ToList();

        byMission.Sort((dw1, dw2) => dw1.word.CompareTo(dw2.word));
        return byMission;
    }

    public List<DictionaryWord> GetDictionaryByCategory(string category)
    {
        List<DictionaryWord> byCategory = dictionaryWordList.Where(x => x.categoryList.Contains(category)).ToList();
        
        byCategory.Sort((dw1, dw2) => dw1.word.CompareTo(dw2.word));
        return byCategory;
    }

    /// <summary>
    /// The match is exact and case-sensitive, and the result is null when no word matches.
    /// </summary>
    public DictionaryWord GetWord(string word)
    {
        return dictionaryWordList.Find(x => x.word == word);
    }
}

/// <summary>
/// One glossary entry. Its mission and category lists are the ones built during parsing, stored by
/// reference.
/// </summary>
public class DictionaryWord
{
    public string word;
    public string description;
    public string audio;
    public bool locked;
    public bool practiced;
    public List<int> missionList;
    public List<string> categoryList;

    public DictionaryWord(string word, string description, string audio, bool locked, bool practiced, List<int> missionList, List<string> categoryList)
    {
        this.word = word;
        this.description = description;
        this.audio = audio;
        this.locked = locked;
        this.practiced = practiced;
        this.missionList = missionList;
        this.categoryList = categoryList;
    }
}
