/// <summary>
/// Pairs a string id with an int count; the constructor sets both.
/// </summary>
public struct AwardData
{
	public string id;
	public int count;

    public AwardData(string id, int count)
    {
        this.id = id;
        this.count = count;
    }
};
