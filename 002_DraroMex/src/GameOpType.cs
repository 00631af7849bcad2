using UnityEngine;

/// <summary>
/// センセ/ゲ`ム操作类型，
/// </summary>
public enum GameOpType : int
{

    /// <summary>
    /// Values run in order from 0, so insert new members only at the end.
    /// </summary>
    Op_Fighter_Refit = 0,           //战机改造
    Op_Fighter_Fuse,                //战机融合
    Op_Fighter_Refit_Or_Fuse,       //即可改造又可融合
    Op_Material_Combine,            //材料合，
    Op_Material_Advance,            //材料进
    Op_ShowDetail_Only,             //只]详情。不允S任何操作
    Op_Gallery,                     //画廊入。不允S任何操作
}
