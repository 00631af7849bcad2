/*
 * Keeps the player's chapter records in a list plus an id-to-index map. RefreshChapterDatas
 * replaces the list from a full JSON array. UpdateChapterDatas parses each entry into the existing
 * record with the same id, or appends a new record. Lookups by id go through the map.
 */
using System.Collections.Generic;
using LitJson;

public class PlayerChapterData
{
	public PlayerChapterData()
	{
		ChapterDatas = new List<ChapterData>();
		ChapterDataLookupMap = new Dictionary<string, int>();
	}

	public List<ChapterData> ChapterDatas { get; private set; }

	public Dictionary<string, int> ChapterDataLookupMap { get; private set; }

	public void RefreshChapterDatas(JsonData playerChapterDatas)
	{
		ChapterDatas.Clear();
        for (int i = 0; i < playerChapterDatas.Count; i++)
		{
			JsonData data = playerChapterDatas[i];
			ChapterData chapterData = new ChapterData();
			chapterData.Parse(data);
			ChapterDatas.Add(chapterData);
		}

		RebuildLookupMap();
	}

	public void UpdateChapterDatas(JsonData updatedChapterDatas)
	{
        for (int i = 0; i < updatedChapterDatas.Count; i++)
		{
			JsonData data = updatedChapterDatas[i];
			string chapterId = (string)data["id"];
			ChapterData chapterData = GetChapterDataByObjectId(chapterId);
			if (chapterData != null)
			{
				// An in-place Parse needs no map rebuild because list indexes do not move, as long
				// as the record's id stays the same.
				chapterData.Parse(data);
			}
			else
			{
				chapterData = new ChapterData();
				chapterData.Parse(data);
				ChapterDatas.Add(chapterData);
				// Rebuilt after each append so that later entries in the same batch with this id
				// find it instead of appending a duplicate.
				RebuildLookupMap();
			}
		}
	}

	public ChapterData GetChapterDataByObjectId(string id)
	{
		int index = GetChapterDataIndexByObjectId(id);
		if (index >= 0)
			return ChapterDatas[index];

		return null;
	}

	private void RebuildLookupMap()
	{
		ChapterDataLookupMap.Clear();
		for (int i = 0; i < ChapterDatas.Count; ++i)
		{
			// When ids repeat, the last index wins.
			ChapterDataLookupMap[ChapterDatas[i].Id] = i;
		}
	}

	private int GetChapterDataIndexByObjectId(string id)
	{
		if (ChapterDataLookupMap.ContainsKey(id))
			return ChapterDataLookupMap[id];

		return -1;
	}
}
