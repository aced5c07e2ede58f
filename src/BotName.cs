/*
 * Builds bot display names by joining a random noun to a random short suffix. A static buffer of
 * recent names keeps Generate from repeating one of its last picks. Exists runs the reverse
 * process: it strips one noun and then one suffix, and reports whether nothing is left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BotName {
    public BotName () {
        
        
    }

    /// <summary>
    /// Holds recently generated names, at most three, and is shared by every Generate call.
    /// </summary>
    static List<string> uniqueBuffer = new List<string>();

    /// <summary>
    /// First part of every generated name; Exists searches these in list order as substrings.
    /// </summary>
    static List<string> NOUNS =  new List<String>{
        "dasher",
        "master",
        "racer",
        "runner",
        "alligator",
        "ant",
        "bear",
        "bee",
        "bird",
        "camel",
        "cat",
        "cheetah",
        "chicken",
        "cow",
        "deer",
        "dog",
        "dolphin",
        "duck",
        "eagle",
        "fish",
        "fly",
        "fox",
        "frog",
        "giraffe",
        "goat",
        "hamster",
        "horse",
        "kitten",
        "lion",
        "lobster",
        "monkey",
        "octopus",
        "owl",
        "panda",
        "pig",
        "puppy",
        "rabbit",
        "rat",
        "scorpion",
        "seal",
        "shark",
        "sheep",
        "snail",
        "snake",
        "spider",
        "squirrel",
        "tiger",
        "turtle",
        "wolf",
        "zebra",
        "river",
        "breeze",
        "moon",
        "rain",
        "wind",
        "shadow",
        "dust",
        "fire",
        "flower",
        "firefly",
        "feather",
        "grass",
        "haze",
        "night",
        "surf",
        "thunder",
        "violet",
        "cherry",
        "frost",
        "frog",
        "star",
        "legend"
    };

    /// <summary>
    /// Suffix appended after the noun; entries are two or three characters long.
    /// </summary>
    static List<String> HASHID = new List<string>{
        "ln",
        "WP",
        "9y",
        "pM",
        "4k",
        "Lk",
        "vY",
        "Ja",
        "kl",
        "Rj",
        "YM",
        "5j",
        "Oy",
        "28",
        "jp",
        "NE",
        "6d",
        "B9",
        "bp",
        "yY",
        "Ql",
        "G4",
        "a0",
        "AD",
        "3p",
        "XW",
        "gV",
        "ZP",
        "eD",
        "M9",
        "Pd",
        "oG",
        "VG",
        "7N",
        "xo",
        "z9",
        "n6",
        "Dj",
        "0J",
        "d1",
        "E7",
        "19",
        "8W",
        "mp",
        "len",
        "WPP",
        "9Vy",
        "pQM",
        "4Yk",
        "Lnk",
        "v4Y",
        "Jza",
        "kAl",
        "R4j",
        "YpM",
        "5Nj",
        "OLy",
        "2k8",
        "jnp",
        "N0E",
        "65d",
        "Bv9",
        "bmp",
        "yAY",
        "Qdl",
        "Gp4",
        "ao0",
        "AGD",
        "32p",
        "X3W",
        "gzV",
        "Z6P",
        "eBD",
        "Mp9",
        "P9d",
        "obG",
        "VbG",
        "75N",
        "xvo",
        "zj9",
        "n96",
        "DMj",
        "0vJ",
        "dj1",
        "EX7",
        "1Y9",
        "8XW",
        "mYp",
        "lln",
        "WRP",
        "9yy",
        "pdM",
        "4Xk",
        "Lvk",
        "vXY",
        "Jna",
        "kXl",
        "Rkj",
        "YJM",
        "55j"
    };

    /// <summary>
    /// Returns true only when the name reduces to empty after removing one noun and then one
    /// suffix.
    /// </summary>
    public static bool Exists(string username)
    {

        for (int i = 0; i < NOUNS.Count; i++)
        {
            // The first noun in list order found anywhere in the name is chosen, and Replace
            // removes every occurrence of it.
            if (username.IndexOf(NOUNS[i]) != -1)
            {
                username = username.Replace(NOUNS[i], string.Empty);
                break;
            }
        }

        // A name made only of a noun returns false here, and so does an empty string, since no
        // noun is found in it.
        if (username.Length == 0) return false;

        for (int i = 0; i < HASHID.Count; i++)
        {
            if (username.IndexOf(HASHID[i]) != -1)
            {
                username = username.Replace(HASHID[i], string.Empty);
                break;
            }
        }

        // Example: "fox9y" loses "fox" and then "9y", leaving nothing, so the result is true;
        // "foxzz" keeps "zz" and gives false.
        return username.Length == 0;

    }

    /// <summary>
    /// The index is the floor of Random.value times (Count - 1); for example, with 5 entries and a
    /// value of 0.6 this gives floor(2.4) = 2.
    /// </summary>
    static string Pull(List<string> collection) {
        return collection[(int)Mathf.Floor(UnityEngine.Random.value * (collection.Count - 1) )];
    }

    public static string Generate() {
        string name = Pull(NOUNS) + Pull(HASHID);

        //make sure we don't have a duplicate
        if (uniqueBuffer.Count == 3) uniqueBuffer.RemoveAt(0);

        bool good = false;
        // Draws a fresh noun and suffix until the pair is not among the buffered names.
        while (!good) {
            if (uniqueBuffer.IndexOf(name) == -1) {
                uniqueBuffer.Add(name);
                good = true;
            } else {
                name = Pull(NOUNS) + Pull(HASHID);
            }
        }

        return name;
    }
}
