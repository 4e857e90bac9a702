/*
 * Turns an encounter's effect text into portrait icons. The text is split on semicolons into
 * phrases, and each phrase is lowercased and filed under every target word it names (officer,
 * captain, allpeople, ship) and also under ship when it names food, crew, fuel or hull. Each
 * resulting key then claims one of three portrait slots and hands its container an image and its
 * phrases. Four or more keys set the text "No effect." instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleVan.OrionTrail.Game;
using LanleVan.Framework.Managers;
using System.Text.RegularExpressions;

namespace LanleVan.OrionTrail.UI
{
    public class EncounterEffectsUI : MonoBehaviour
    {
        public List<GameObject> Portraits;
        private Dictionary<string, List<string>> _targets;
        private List<int> _claimedSlots;

        private void ResetImages()
        {
            foreach(GameObject p in Portraits)
            {
                p.SetActive(false);
            }
        }

        public void ParseAndSetImages(string str)
        {
            // A fresh dictionary on each call, so targets never carry over from an earlier
            // encounter.
            _targets = new Dictionary<string, List<string>>();
            // Example: "officer1 loses morale;ship loses 10 fuel" gives two phrases, which end up
            // under the keys officer1 and ship.
            string[] phrases = str.Split(new char[] { ';' });
            Debug.Log(str);
            foreach(string s in phrases)
            {
                PopulateTargets(s);
            }


            _claimedSlots = new List<int>();
            int numTargets = _targets.Count;
            foreach(string key in _targets.Keys)
            {
                // A key containing all, such as allpeople, goes to slot 0 when it is the only key
                // and to slot 1 otherwise.
                if (key.Contains("all"))
                {
                    if(numTargets == 1)
                    {
                        SetPortrait(Portraits[0], key);
                        _claimedSlots.Add(0);
                    }
                    else
                    {
                        SetPortrait(Portraits[1], key);
                        _claimedSlots.Add(1);
                    }
                    continue;
                }

                if(numTargets == 1) //one
                {
                    SetPortrait(Portraits[0], key);
                    _claimedSlots.Add(0);
                }
                else if (numTargets == 2) //two
                {
                    // With two keys, the first one placed takes slot 1, and the second finds slot
                    // 1 claimed and takes slot 0.
                    if (PortraitPositioningCheck(1))
                    {
                        SetPortrait(Portraits[0], key);
                        _claimedSlots.Add(0);
                    }
                    else
                    {
                        SetPortrait(Portraits[1], key);
                        _claimedSlots.Add(1);
                    }
                }
                else if (numTargets == 3) //three
                {
                    // With three keys, each takes the lowest free slot among 0, 1 and 2. Once all
                    // three are claimed, a key gets no portrait.
                    if (PortraitPositioningCheck(0))
                    {
                        if (PortraitPositioningCheck(1))
                        {
                            if (PortraitPositioningCheck(2))
                            {

                            }
                            else
                            {
                                SetPortrait(Portraits[2], key);
                                _claimedSlots.Add(2);
                            }
                        }
                        else
                        {
                            SetPortrait(Portraits[1], key);
                            _claimedSlots.Add(1);
                        }
                    }
                    else
                    {
                        SetPortrait(Portraits[0], key);
                        _claimedSlots.Add(0);
                    }
                }
                else {
                    // Reached only with four or more keys. With zero keys the loop never runs and
                    // the text is left unchanged.
                    GetComponent<Text>().text = "No effect.";
                }
            }

        }

        /// <summary>
        /// Picks the image by substring. Keys containing all pass the key count and phrases to a
        /// multi-portrait call. A captain key uses the current captain, and a digit 1-3 picks that
        /// officer by zero-based index. A random key picks one of the first three officers, and
        /// anything else, ship included, uses the current ship.
        /// </summary>
        private void SetPortrait(GameObject container, string key)
        {
            container.SetActive(true);
            EncounterResultIconManager ERIC = container.GetComponent<EncounterResultIconManager>();

            if (key.Contains("all"))
            {
                if (key.Contains("officer"))
                {
                    // Example: allofficers calls SetTriplePortrait and allpeople calls
                    // SetAllPortraits, each with _targets.Count first.
                    ERIC.SetTriplePortrait(_targets.Count, _targets[key]);
                }
                else
                    ERIC.SetAllPortraits(_targets.Count, _targets[key]);
            }
            else { 
                if (key.Contains("captain"))
                    ERIC.SetSinglePortrait(BaseSingletonManager<PlayerManager>.Instance.CurrentCaptain.Image, _targets[key]);
                else if (key.Contains("1"))
                    ERIC.SetSinglePortrait(BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[0].Image, _targets[key]);
                else if (key.Contains("2"))
                    ERIC.SetSinglePortrait(BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[1].Image, _targets[key]);
                else if (key.Contains("3"))
                    ERIC.SetSinglePortrait(BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[2].Image, _targets[key]);
                else if (key.Contains("random"))
                {
                    // The integer overload of Random.Range excludes its maximum, so roll is 0, 1
                    // or 2.
                    int roll = Random.Range(0, 3);
                    ERIC.SetSinglePortrait(BaseSingletonManager<PlayerManager>.Instance.CurrentOfficers[roll].Image, _targets[key]);
                }
                else
                {
                    ERIC.SetSinglePortrait(BaseSingletonManager<PlayerManager>.Instance.CurrentShip.Image, _targets[key]);
                }
            }
        }

        private bool PortraitPositioningCheck(int i)
        {
            return _claimedSlots.Contains(i);
        }


        // Takes apart string, parses it into the dictionary of targetlist/effects.
        private void PopulateTargets(string str)
        {
            // Runs for every phrase, so all portraits are off before ParseAndSetImages places any.
            ResetImages();
            Debug.Log(str);
            Debug.Log("Populating Target List.");
            str = str.ToLower();
            string[] words = str.Split(new char[] { ' ' });
            
            foreach (string s in words)
            {
                Debug.Log(s);

                foreach(string key in _targets.Keys)
                {
                    Debug.Log("Currently in target list: " + key);
                }

                // Each pattern matches anywhere in the word regardless of case, so words such as
                // officer2 or allpeople become keys as they stand, punctuation included.
                if (Regex.Match(s, "Officer", RegexOptions.IgnoreCase).Success ||
                    Regex.Match(s, "Captain", RegexOptions.IgnoreCase).Success ||
                    Regex.Match(s, "AllPeople", RegexOptions.IgnoreCase).Success ||
                    Regex.Match(s, "Ship", RegexOptions.IgnoreCase).Success) {

                    bool addKey = true;
                    if (_targets.ContainsKey(s))
                        addKey = false;

                    if (addKey)
                    {
                        Debug.Log("Adding " + s);
                        List<string> phrases = new List<string>();
                        phrases.Add(str);
                        _targets.Add(s, phrases);
                    }
                    else
                    {
                        Debug.Log("Key detected. Adding to " + s);
                        _targets[s].Add(str);
                    }
                }

                else if(Regex.Match(s, "Food", RegexOptions.IgnoreCase).Success ||
                    Regex.Match(s, "Crew", RegexOptions.IgnoreCase).Success ||
                    Regex.Match(s, "Fuel", RegexOptions.IgnoreCase).Success ||
                    Regex.Match(s, "Hull", RegexOptions.IgnoreCase).Success)
                {
                    // Resource words file the phrase under the ship key and create it if needed,
                    // so "captain loses 5 food" lands under both captain and ship.
                    if (_targets.ContainsKey("ship"))
                    {
                        Debug.Log(s + " as Key detected. Adding to ship.");
                        // A phrase that also names the ship is already listed under it.
                        if (!_targets["ship"].Contains(str))
                            _targets["ship"].Add(str);
                        continue;
                    }

                    Debug.Log("Adding ship");
                    List<string> phrases = new List<string>();
                    phrases.Add(str);
                    _targets.Add("ship", phrases);
                }
            }
        }
    }
}
