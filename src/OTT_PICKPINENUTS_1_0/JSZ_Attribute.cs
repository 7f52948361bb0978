/*
 * Tags a nut button with the name its click is checked against.
 */
using UnityEngine;

namespace OTT_PICKPINENUTS_1_0
{
    public class JSZ_Attribute : MonoBehaviour
    {
        internal string _name;
    }
}
