/*
 * Keeps a player's researches in a list, plus a dictionary from research id to list index for fast
 * lookup. RefreshResearches replaces the whole list, while UpdateResearches merges changes by id.
 * Both keep the dictionary in step with the list, so lookups only stay correct if callers go
 * through these methods rather than editing Researches directly.
 */
using System.Collections.Generic;

public class PlayerResearches
{
    public List<Research> Researches { get; private set; }

    public Dictionary<string, int> ResearchLookupMap { get; private set; }

    public PlayerResearches()
    {
        Researches = new List<Research>();
        ResearchLookupMap = new Dictionary<string, int>();
    }

    public void RefreshResearches(LitJson.JsonData playerResearches)
    {
        Researches.Clear();
        // With duplicate ids in the input, all of them are kept in the list, but the lookup map
        // points at the last one.
        for (int i = 0; i < playerResearches.Count; ++i)
        {
            LitJson.JsonData research = playerResearches[i];
            Research newResearch = new Research();
            newResearch.Parse(research);
            Researches.Add(newResearch);
        }
        RebuildLookupMap();
    }

    public void UpdateResearches(LitJson.JsonData updatedResearches)
    {
        for (int i = 0; i < updatedResearches.Count; ++i)
        {
            LitJson.JsonData research = updatedResearches[i];
            string id = (string)research["id"];
            Research researchById = GetResearchByObjectId(id);
            if (researchById != null)
            {
                // Known ids are re-parsed in place, so their list index and map entry stay valid.
                researchById.Parse(research);
            }
            else
            {
                researchById = new Research();
                researchById.Parse(research);
                // New researches are appended, and the map is rebuilt after each addition so later
                // ids in the same batch can be found.
                Researches.Add(researchById);
                RebuildLookupMap();
            }
        }
    }

    public Research GetResearchByObjectId(string id)
    {
        int researchIndex = GetResearchIndexByObjectId(id);
        if (researchIndex >= 0)
            return Researches[researchIndex];
        return null;
    }

    /// <summary>
    /// Maps each Research.Id to its current list position. Any change to the list must be followed
    /// by a rebuild.
    /// </summary>
    void RebuildLookupMap()
    {
        ResearchLookupMap.Clear();
        for (int i = 0; i < Researches.Count; ++i)
        {
            ResearchLookupMap[Researches[i].Id] = i;
        }
    }

    int GetResearchIndexByObjectId(string id)
    {
        if (ResearchLookupMap.ContainsKey(id))
            return ResearchLookupMap[id];
        return -1;
    }
}
