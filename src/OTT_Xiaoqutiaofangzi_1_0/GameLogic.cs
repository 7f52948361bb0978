/*
 * Runs a five-question hopping game on a board of seven squares. PrepareData plans five hops
 * ahead, each shown as a sum or difference whose result is the hop distance. Ask shows the next
 * hop and wires each square's button. DoResult checks the pick: a right square makes the character
 * jump there and leads to the next question or the end, while repeated wrong picks raise the error
 * dialog.
 */
namespace OTT_Xiaoqutiaofangzi_1_0
{
    using System;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using FenlaBex.Extension;
    using RootScene;
    using UniRx;
    using DG.Tweening;
    using OTTUtils_1_0;

    public class GameLogic : MonoBehaviour
    {
        public AudioSource right;
        public AudioSource wrong;

        public Transform content;
        public Animator anim;
        public Text op;
        public Text answer;


        /// <summary>
        /// Questions already asked; its count marks progress, and its last entry gives the target
        /// square for the jump.
        /// </summary>
        private List<Data> record = new List<Data>();
        /// <summary>
        /// Results for the current question only, since Ask clears it, so the wrong-pick limit
        /// applies per question.
        /// </summary>
        private List<bool> record_err = new List<bool>();
        private Stack<Data> random;

        public RowMajorNavi rmn;
        public GameObject cur;

        private void Start()
        {
            Navigator.Do("AttachCursorNavi", rmn);
            Navigator.Register("progressbar").Do("DoClearAll");
            // The first question starts only when the intro dialog is confirmed.
            Navigator.Set("dialog_ok", () => Ask().WrapErrors());
            // Cursor targets are the squares themselves, so a child's index is its square number.
            rmn._targets = content.FindChildren<Transform>();
            rmn.Reload();
            PrepareData();
        }

        void PrepareData()
        {
            var pre_end = 0;
            var ls = new List<Data>();
            for (var i = 0; i < 5; i++)
            {
                // Enumerable.Range takes a start and a count: the squares from pre_end-5 up to
                // before pre_end+5, on the board's 7 squares. With pre_end 0 this gives squares
                // 1..4, and with pre_end 3 it gives 0..6. The current square is then removed so
                // every hop moves.
                var start = Mathf.Max(0, pre_end - 5);
                var range = new HashSet<int>(Enumerable.Range(start, Mathf.Min(pre_end + 5, 7) - start));
                range.ExceptWith(new[] { pre_end });
                var end = range.OrderBy(_ => UnityEngine.Random.value).Take(1).ToList()[0];

                // A backward hop uses top in dif..5 and bot = top - dif, while a forward hop uses
                // top in 0..dif and bot = dif - top. For example, from square 2 to square 5, dif
                // is 3, so top could be 1 with bot 2, giving "1+2=".
                var op = pre_end > end ? "-" : "+";
                var dif = Mathf.Abs(pre_end - end);
                var top = pre_end > end ? UnityEngine.Random.Range(dif, 6) : UnityEngine.Random.Range(0, dif + 1);
                var bot = pre_end > end ? top - dif : dif - top;

                ls.Add(new Data() { answer = dif.ToString(), end = end, op = $"{top}{op}{bot}=" });

                pre_end = end;
                Debug.Log($"answer:{dif},end:{end},op:{top}{op}{bot}=");
            }
            // A Stack built from a list pops its last element first, so reversing makes Pop return
            // hops in planned order.
            ls.Reverse();
            random = new Stack<Data>(ls);
        }

        async Task Ask()
        {
            Navigator.Register("progressbar").Do("DoAddStar");

            record_err.Clear();
            var pick = random.Pop();
            record.Add(pick);
            op.text = pick.op;
            answer.text = pick.answer;

            // A pick is right when the child index i equals the planned end square; old listeners
            // are removed so earlier questions' handlers do not fire.
            content.ChildrenForEach<Button>((b, i) =>
            {
                b.onClick.RemoveAllListeners();
                b.onClick.AddListener(() =>
                {
                    b.GetComponent<AudioSource>().Play();
                    DoResult(i == pick.end).WrapErrors();
                });
            });
            // Waiting one frame before enabling navigation keeps the click that closed the dialog
            // or ended the previous jump from reaching a square.
            await Observable.TimerFrame(1);
            SetNavi(true);
            rmn.SetPos(0, 0);
        }

        async Task DoResult(bool isright)
        {
            record_err.Add(isright);
            if (isright)
            {
                SetNavi(false);
                await right.WaitPlay();
                await Observable.Timer(TimeSpan.FromSeconds(1));

                var Point = content.GetChild(record[record.Count - 1].end);
                var root = anim.transform.parent;
                // Flips the character's x scale to face the target before jumping.
                root.localScale = new Vector3(root.position.x > Point.position.x ? -Mathf.Abs(root.localScale.x) : Mathf.Abs(root.localScale.x), root.localScale.y, root.localScale.z);
                anim.SetTrigger("zuoshang");
                await root.DOJump(Point.position, 2, 1, 1f);
                await Observable.Timer(TimeSpan.FromSeconds(1));

                // After the fifth right answer, the "answer" dialog leads to the next scene;
                // otherwise the next hop is asked.
                if (record.Count == 5)
                    Navigator.Do("answer", () => Navigator.Next());
                else
                    await Ask();
            }
            else
            {
                SetNavi(false);
                await wrong.WaitPlay();
                // The fourth and later wrong picks on a question wait one second and show the
                // error dialog, which restores navigation when closed.
                if (record_err.FindAll(e => !e).Count > 3)
                {
                    await Observable.Timer(TimeSpan.FromSeconds(1));
                    Navigator.Do("error", () => SetNavi(true));
                }
                else
                    SetNavi(true);
            }
        }

        void SetNavi(bool enable)
        {
            rmn.enabled = enable;
            cur.SetActive(enable);
        }

        public class Data
        {
            public string answer;
            public string op;
            public int end;
        }
    }
}
