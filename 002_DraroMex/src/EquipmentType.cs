using UnityEngine;

/// <summary>
/// センセ/ゲ`ム装浃た盰型，
/// </summary>
public enum EquipmentType
{
    /// <summary>
    /// Explicit values 0–2. They may be stored or sent, so keep them stable.
    /// </summary>
    CANNON = 0, //主炮
    COAT = 1,   //涂层
    ARMOUR = 2  //装甲
}
