/*
 * Wires a replay button into cursor navigation and turns its clicks into the PlayAgain event,
 * which JSZ_GameLogic handles. OnEnable attaches the navigator, fetches the registered replay
 * button, starts it non-interactable and replaces its listeners. SetTargetGroup then rebuilds the
 * navigator's targets from the caller's buttons plus replay, and puts the cursor on the first one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OTT_PICKPINENUTS_1_0
{
    public class JSZ_DoublePlayers : MonoBehaviour
    {
        public OTTUtils_1_0.RowMajorNavi rowMajorNavi;
        private OTTUtils_1_0.MultiInputHelper multiInputHelper;

        internal Button btn_AudioAgain;

        void OnEnable()
        {
            Navigator.Do("AttachCursorNavi", rowMajorNavi);
            multiInputHelper = Navigator.Get<OTTUtils_1_0.MultiInputHelper>("MultiInputHelper");

            Navigator.Register("replay");
            btn_AudioAgain = Navigator.Get<Button>("replay");
            btn_AudioAgain.GetComponent<Button>().interactable = false;

            btn_AudioAgain.onClick.RemoveAllListeners();
            // The listener list is cleared first, so each enable leaves exactly one PlayAgain
            // raiser.
            btn_AudioAgain.onClick.AddListener(() =>
            {
                PlayAgain(this, EventArgs.Empty);
            });           

        }

        public void SetTargetGroup(List<Button> btns,int rows)
        {
            // Replay is appended to the caller's own list, so that list grows by one and replay is
            // always the last target.
            btns.Add(btn_AudioAgain);
            rowMajorNavi._targets.Clear();
            for (int k = 0; k < btns.Count; ++k)
            {
                rowMajorNavi._targets.Add(btns[k].transform);
            }
            rowMajorNavi.SuperAutoNavi(100f);
            // With at least one nut passed in, the cursor starts on the first nut rather than on
            // replay.
            rowMajorNavi.SetPos(rowMajorNavi._targets[0].transform);
        }

        

        public Button GetAgainBtn()
        {
            return btn_AudioAgain;
        }

        public event EventHandler PlayAgain;

        void Update()
        {

        }
    }
}
