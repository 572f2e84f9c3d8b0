using System;
using UnityEngine;

/** Global settings for a given deck
*/
public partial class BoardConfigVO : MonoBehaviour
{
    //numerical representation of this VO
    public int configNum;
}
