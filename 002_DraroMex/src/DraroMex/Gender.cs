/// <summary>
/// Player gender codes with zero for unknown, plus account user types numbered from one.
/// </summary>
public enum Gender
{
    UNKNOW = 0,
    MALE = 1,
    FEMALE = 2
}

/// <summary>
/// 用户t
/// </summary>
namespace DraroMex
{
    public enum UserType
    {
        UCUser_Guest = 1,
        UCUser_Formal = 2,
        UCUser_Facebook = 3,
        UCUser_GameCenter = 4,
    }
}
