using UnityEngine;

/// <summary>
/// 他平台登陆方式
/// </summary>
public enum AccountType
{
    /// <summary>
    /// Values 6–10 are unused. The extension types start at 11.
    /// </summary>
    ANONYMOUS = 0,      //匿名登陆方式
    REGISTERED,         //^粼~快速登陆方式
    SINA_WEIBO,         //新浪微博
    QQ,                 //腾讯QQ
    QQ_WEIBO,           //腾讯微博
    ND91,               //91
    TYPE1 = 11,         //扩展0
    TYPE2,              //扩展1
    TYPE3,              //扩展2
    TYPE4,              //扩展3
    TYPE5,              //扩展4
    TYPE6,              //扩展5
    TYPE7,              //扩展6
    TYPE8,              //扩展7
    TYPE9,              //扩展8
    TYPE10              //扩展9
}
