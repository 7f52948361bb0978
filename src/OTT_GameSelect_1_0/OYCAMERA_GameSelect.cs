/*
 * Loads the lesson's prefab on Start, using Navigator.Param as the lesson code and m_CSHName when
 * none is given; the path combines the resource prefix, the lesson folder, m_ParfabPath and
 * m_ParfabNameTip.
 */
using UnityEngine;
using FenlaBex;

namespace OTT_GameSelect_1_0
{
    public class OYCAMERA_GameSelect : MonoBehaviour
    {
        public string m_ParfabNameTip;
        public string m_ParfabPath;
        public string m_CSHName;
        void Start()
        {
            string csh = Navigator.Param ?? m_CSHName;
            string Assetname = m_ParfabNameTip + csh;
            // The digits after the first character become a two-digit folder number: "M3" gives
            // "03" and folder "PY03". A non-numeric tail makes int.Parse throw.
            string csh_str = string.Format("{0:d2}", int.Parse(csh.Substring(1)));
            string PathName = Navigator.ResPrefix + "PY" + csh_str;
            Instantiate(Tools.LoadResourceByPath<GameObject>(PathName + "/" + m_ParfabPath + Assetname + ".prefab"));
            
        }
    }
}
