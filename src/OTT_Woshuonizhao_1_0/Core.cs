/*
 * Shows one shape object at a time, chosen by a Chinese shape name. Setting Shape maps the name to
 * one of five objects, turns the child objects off and activates the match. Start hides them at
 * launch, Sfx restarts the effect object and Wrong fires the animator's wrong trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using FenlaBex.Extension;

namespace OTT_Woshuonizhao_1_0
{
	public class Core:MonoBehaviour
	{
		public GameObject cft;
		public GameObject zft;
		public GameObject qt;
		public GameObject yzhut;
		public GameObject yzhuit;
        public GameObject sfx;
		string _shape;
		public string Shape
		{
			get
			{
				return _shape;
			}
			set
			{
				_shape = SetCore(value);
			}
		}
        public void Sfx()
		{
            sfx.SetActive(false);
            sfx.SetActive(true);
		} 
		void Start()
		{
			transform.ChildrenForEach<GameObject>(e =>
			{
				e.SetActive(false);
			});
		}
		public void Wrong()
		{
			GetComponent<Animator>().SetTrigger("wrong");
		}

		string SetCore(string name)
		{
			Dictionary<string,GameObject> dic=new Dictionary<string, GameObject> ();
			dic.Add("长方体", cft);
			dic.Add("正方体", zft);
			dic.Add("球体", qt);
			dic.Add("圆柱体", yzhut);
			dic.Add("圆锥体", yzhuit);
			if (dic.ContainsKey (name)) {
                transform.ChildrenForEach<GameObject>(e =>
                {
					e.SetActive(false);
				});
				dic [name].SetActive(true);
				return name;
			} else {
				// Returning the current Shape makes an unknown name a no-op: the stored value and
				// the visible object stay as they were.
				return Shape;
			}
		}
		void Update()
		{
		}
	}
}
