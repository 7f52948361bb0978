/*
 * Drives one tree of a counting choice. When enabled, it hangs numFruit copies of its first child
 * on distinct random slots under its second child, and when disabled it destroys any that remain.
 * OnPointerDown compares numFruit with GameCtrl's number text, then runs PlayOtherAudio. On a
 * right answer that sends the fruit to the basket and advances GameCtrl to the next subject; on a
 * wrong one it counts a miss and reopens input. GameCtrl.isPressTrue is the shared lock: set here
 * on any press, and cleared here after a miss or by GameCtrl.Init for a new round.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace YL_ZhaiGuoZi_1_0
{

    public class ClickTree : MonoBehaviour
    {
        /// <summary>
        /// Fruit count for this tree. GameCtrl.Init sets it before activating the tree, which
        /// matters because OnEnable reads it.
        /// </summary>
        internal int numFruit;
        public GameCtrl gameCtrl;
        /// <summary>
        /// Slots that can hold a fruit. The list is filled on enable and emptied on disable, so
        /// each activation starts from a single copy of the slots.
        /// </summary>
        List<Transform> fruitList;

        void Awake()
        {
            fruitList = new List<Transform>();
        }
        //激活时生成fruit
        void OnEnable()
        {
            for (int i = 0; i < transform.GetChild(1).childCount; i++)
            {
                fruitList.Add(transform.GetChild(1).GetChild(i));
            }
            for (int i = 0; i < numFruit; i++)
            {
                // Partial Fisher-Yates: a slot is drawn from the first Count-i entries and then
                // swapped to the end, so it can't be drawn again. E.g. with 5 slots and numFruit
                // 2, the first draw is from 0..4 and the second from 0..3. numFruit must not
                // exceed the slot count.
                Transform clone = Instantiate(transform.GetChild(0));
                int randomIndex = Random.Range(0, fruitList.Count - i);
                clone.SetParent(fruitList[randomIndex]);//父节点
                clone.localPosition = Vector3.zero;
                clone.localScale = Vector3.one;
                clone.gameObject.SetActive(true);
                Transform _t = fruitList[randomIndex];
                fruitList[randomIndex] = fruitList[fruitList.Count - 1 - i];//置换位置，保证不重复
                fruitList[fruitList.Count - 1 - i] = _t;
            }
        }

        // Use this for initialization
        void Start()
        {

        }
        public void OnPointerDown()
        {
            // Ignores presses while an earlier press, on either tree, is still being handled.
            if (gameCtrl.isPressTrue)
            {
                return;
            }
            // Stops only this tree's coroutines; the other tree's keep running.
            StopAllCoroutines();
            // A press is right when this tree's count, as a string, equals the number text. Both
            // branches take the lock at once.
            if (numFruit.ToString() == gameCtrl.textNumber.text)
            {
                gameCtrl.isPressTrue = true;
                //正确声 
                gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipTrue);
                //点对了
                StartCoroutine(PlayOtherAudio(true));
            }
            else
            {
                gameCtrl.isPressTrue = true;
                //错误声
                gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipFalse);
                //点错了
                StartCoroutine(PlayOtherAudio(false));
            }
        }
        
        IEnumerator PlayOtherAudio(bool isRight)
        {
            // Follow-up steps start one second after the right or wrong sound.
            yield return new WaitForSeconds(1.0f);
            if (isRight)
            {//点对了
                gameCtrl.rowMajorNavi.enabled = false;
                //播放数字声
                gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipNumber[numFruit - 1]);
                yield return new WaitForSeconds(1.0f);
                //果实进入筐子
                FruitInToBasket();
                // Both fireworks are hidden as the fruit starts to drop, three seconds before the
                // praise sound.
                for (int i = 0; i < 2; i++)
                    gameCtrl.texiao.GetChild(i).gameObject.SetActive(false);
                yield return new WaitForSeconds(3);

                //祝贺
                gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipGood);
                //推车
                gameCtrl.animator.SetTrigger("true");
                yield return new WaitForSeconds(2);

                //换下一关
                gameCtrl.animator.SetBool("tuiche", true);//推车
                // The index rises here, before DoNextSubject reads it to choose between another
                // round and the win. The lock stays set until GameCtrl.Init clears it.
                gameCtrl.indexSubject++;
                yield return new WaitForSeconds(1);
                gameCtrl.DoNextSubject();
            }
            else
            {//点错了
                // Misses add to GameCtrl.false_click. From the fourth miss on, the lock is
                // released only in the error dialog's callback, after PlayBubble re-enables
                // navigation.
                gameCtrl.false_click++;
                //推车
                gameCtrl.animator.SetTrigger("false");
                //播放你可以试一试的声音
                gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipAgain);
                yield return new WaitForSeconds(2);
                gameCtrl.animator.SetBool("tuiche", true);
                if (gameCtrl.false_click > 3)
                {
                    //展示正确答案
                    Navigator.Do("error", () =>
                    {
                    //重载
                    gameCtrl.PlayBubble();
                        gameCtrl.isPressTrue = false;
                        Debug.Log("error au end");
                    });
                }
                else
                {
                    //重载
                    gameCtrl.PlayBubble();
                    // Below four misses, navigation returns at once and presses are accepted again
                    // a second later.
                    yield return new WaitForSeconds(1.0f);
                    gameCtrl.isPressTrue = false;
                }
                
            }
        }
        void FruitInToBasket()
        {
            // Starts one DOTween sequence per occupied slot, all running together. Each plays the
            // drop sound and enables the fruit's Animator, then waits 1.5 seconds. It then
            // reparents the fruit under GameCtrl.target and moves it to the target's origin in one
            // second, after which the basket sound plays and the fruit is destroyed.
            for (int i = 0; i < fruitList.Count; i++)
            {
                if (fruitList[i].childCount != 0)
                {
                    Transform trans = fruitList[i].GetChild(0);
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.AppendCallback(() =>
                    {
                        gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipBer);
                        //天上掉下来
                        trans.GetComponent<Animator>().enabled = true;
                    });
                    mySequence.AppendInterval(1.5f);
                    mySequence.AppendCallback(() =>
                    {
                        trans.SetParent(gameCtrl.target);
                        trans.DOLocalMove(Vector3.zero, 1.0f).OnComplete(() =>
                           {
                               gameCtrl.audioManager.PlayAudip(gameCtrl.audioManager.clipInToBasket);
                               DestroyImmediate(trans.gameObject);
                           });
                    });
                }

            }
        }

        void OnDisable()
        {
            // Destroys fruit still hanging in a slot, so hiding a tree through
            // GameCtrl.RecoveryTrees clears it before the next OnEnable adds new fruit. Fruit
            // already reparented to the basket has left its slot and isn't touched here.
            for (int i = 0; i < fruitList.Count; i++)
            {
                if (fruitList[i].childCount != 0)
                {
                    DestroyImmediate(fruitList[i].GetChild(0).gameObject);
                }
            }
            fruitList.Clear();
        }

        // Update is called once per frame
        void Update()
        {

        }
    }

}
