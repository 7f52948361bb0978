/*
 * Arranges menu items into rows of screen positions and moves a shared cursor among them with the
 * up, down, prev and next keys. Reload builds `_items` in one of two ways. ManualNavi reads
 * `_targets` with null entries as row breaks. The auto variants sort items top to bottom and cut
 * at the largest vertical gaps: AutoNavi uses a fixed row count, SuperAutoNavi picks one.
 * FindUpDown then stores, for each item, the nearest-x column in the rows above and below. Update
 * moves `_cur_row`/`_cur_col` with wraparound, sends the item position to `_mih` and fires its
 * select event. With `_tracking`, positions are re-read from the transforms before use.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

namespace OTTUtils_1_0 {
	/// 行优先的光标导航器
	/// 
	/// 菜单项随光标移动。上下左右键可以移动光标。
	/// 
	/// * 用 Reload() 自动获取菜单项
	/// * 菜单项若有名为 cursorposition 的子物体，则以其位置作为光标位置
	public class RowMajorNavi : CursorNaviBase
	{
		/// <summary>
		/// `up` and `down` are column indices into the previous and next rows, filled by
		/// FindUpDown. `evt` is only set by ManualNavi, so auto-built rows fire no select event.
		/// </summary>
		class Item
		{
			public Transform target;
			public Vector2 pos;
			public int up, down;
			public CursorEvent evt;
		}

		List<List<Item>> _items = new List<List<Item>>();

		/// 菜单项，ManualNavi() 中 null 表示换行
		public List<Transform> _targets;

		/// 将 cursor 设置到指定的行列
		public void SetPos(int row, int col)
		{
			// With no items the stored indices stay unchanged. Otherwise they are clamped: row 5
			// with 3 rows becomes 2, and col -1 becomes 0. While inactive only the indices are
			// stored; SetActive(true) applies them later.
			if (_items.Count == 0)
			{
				return;
			}
			_cur_row = Mathf.Min(Mathf.Max(row, 0), _items.Count - 1);
			_cur_col = Mathf.Min(Mathf.Max(col, 0), _items[_cur_row].Count - 1);

			if (!_is_active)
			{
				return;
			}

			var item = _items[_cur_row][_cur_col];
			if (_tracking)
			{
				item.pos = MultiInputHelper.GetScreenPos(item.target);
			}
			if (_mih)
			{
				_mih.SetPos(item.pos, false);
			}
		}
		/// 将 cursor 设置到离指定位置最近的行列
		public void SetPos(Vector2 pos)
		{
			// Picks the item with the smallest Euclidean distance. Because the comparison is
			// strict, a tie keeps the first item in row-major order. With no items it falls
			// through to SetPos(0, 0), which returns early.
			var row = 0;
			var col = 0;
			var min = -1.0f;
			for (var i = 0; i < _items.Count; i++)
			{
				for (var j = 0; j < _items[i].Count; j++)
				{
					var it = _items[i][j];
					if (_tracking)
					{
						it.pos = MultiInputHelper.GetScreenPos(it.target);
					}

					Vector2 item_pos = it.pos;

					var dis = (pos - item_pos).magnitude;
					if (min < 0 || min > dis)
					{
						min = dis;
						row = i;
						col = j;
					}
				}
			}
			SetPos(row, col);
		}
		/// 将 cursor 设置到指定的 Transform
		public void SetPos(Transform t)
		{
			SetPos(MultiInputHelper.GetScreenPos(t));
		}
		/// 将 cursor 重新设置到当前行列
		public void SetPos()
		{
			SetPos(_cur_row, _cur_col);
		}

		/// 重新自动获取菜单项（AutoNavi/ManualNavi/SuperAutoNavi）
		public void Reload()
		{
			if (_auto_navi)
			{
				AutoNavi();
			}
			else
			{
				ManualNavi();
			}
		}

		/// 根据设置的 _targets 获取菜单项
		public void ManualNavi()
		{
			// Null entries close the current row. Leading or repeated nulls create no empty row,
			// so [A, B, null, null, C] gives rows [A, B] and [C]. If a "cursorposition" child
			// exists, it is used as both the stored target and the position source.
			_items.Clear();
			var item_list = new List<Item>();
			foreach (var transform in _targets)
			{
				if (transform == null)
				{
					if (item_list.Count > 0)
					{
						_items.Add(item_list);
						item_list = new List<Item>();
					}
				}
				else
				{
					var pos_trans = transform.Find("cursorposition");
					pos_trans = (pos_trans == null) ? transform : pos_trans;
					var pos = MultiInputHelper.GetScreenPos(pos_trans);
					item_list.Add(new Item
						{
							target = pos_trans,
							pos = new Vector2(pos.x, pos.y),
							evt = transform.GetComponent<CursorEvent>(),
						});
				}
			}
			if (item_list.Count > 0)
			{
				_items.Add(item_list);
			}

			FindUpDown();
		}

		/// 根据 _targets 子项的位置自动排序
		/// 
		/// ‘rows’ 指最后的菜单组织成多少行，0 表示自动（基于最大间隔的启发式方法）
		public void AutoNavi(int rows = 0)
		{
			// A non-positive argument falls back to `_auto_navi_rows`. If that is also
			// non-positive, the row count is chosen by SuperAutoNavi.
			if (rows <= 0)
			{
				rows = _auto_navi_rows;
			}
			if (rows <= 0)
			{
				SuperAutoNavi();
				return;
			}

			_items.Clear();
			var item_list = new List<Item>();
			foreach (var transform in _targets)
			{
				if (transform != null)
				{
					var pos_trans = transform.Find("cursorposition");
					pos_trans = (pos_trans == null) ? transform : pos_trans;
					var pos = MultiInputHelper.GetScreenPos(pos_trans);
					item_list.Add(new Item
						{
							target = pos_trans,
							pos = new Vector2(pos.x, pos.y),
						});
				}
			}

			// With no targets, `_items` stays cleared and FindUpDown is skipped.
			if (item_list.Count == 0)
			{
				return;
			}

			// Sorted by descending y, so the item with the largest y comes first; OrderBy keeps
			// `_targets` order on ties.
			item_list = item_list.OrderBy((x) => -x.pos.y).ToList();

			// Gap i is the y drop from item i to item i+1, and the rows-1 largest gaps become row
			// breaks. Example: y values 500, 490, 300, 290, 100 with rows = 3 give gaps 10, 190,
			// 10, 190. Breaks fall after items 1 and 3, producing rows [500, 490], [300, 290],
			// [100].
			var nss = new List<Pair>();
			for (var i = 0; i < item_list.Count - 1; i++)
			{
				nss.Add(new Pair
					{
						i = i,
						v = item_list[i].pos.y - item_list[i + 1].pos.y
					});
			}
			var hs = new HashSet<int>(nss.OrderBy(x => -x.v).Take(rows - 1).Select(x => x.i));
			{
				var item_list_ = new List<Item>();
				for (var i = 0; i < item_list.Count; i++)
				{
					item_list_.Add(item_list[i]);
					if (hs.Contains(i))
					{
						_items.Add(item_list_);
						item_list_ = new List<Item>();
					}
				}
				// The last item is never a break index, because gaps stop at Count-2, so this
				// final row is never empty.
				_items.Add(item_list_);

				foreach (var row in _items)
				{
					// Each row is sorted by ascending x, so column 0 is the leftmost item.
					row.Sort((a, b) => a.pos.x.CompareTo(b.pos.x));
				}

				FindUpDown();
			}
		}

		/// 根据 _targets 子项的位置自动排序
		/// 
		/// 行数是自动的
		public void SuperAutoNavi(float alpha = 10f)
		{
			_items.Clear();
			var item_list = new List<Item>();
			foreach (var transform in _targets)
			{
				if (transform != null)
				{
					var pos_trans = transform.Find("cursorposition");
					pos_trans = (pos_trans == null) ? transform : pos_trans;
					var pos = MultiInputHelper.GetScreenPos(pos_trans);
					item_list.Add(new Item
						{
							target = pos_trans,
							pos = new Vector2(pos.x, pos.y),
						});
				}
			}

			if (item_list.Count == 0)
			{
				return;
			}

			item_list = item_list.OrderBy((x) => -x.pos.y).ToList();

			// Gaps are sorted largest first, then a zero sentinel is appended. For cutting at the
			// i+1 largest gaps, the score is (next gap + alpha) / gap, and the lowest score not
			// above 1 wins, with later ties preferred. Example with alpha 10 and gaps 190, 190,
			// 10, 10, 0: i=0 gives 1.05 (rejected) and i=1 gives 0.105, so k=1 and there are 3
			// rows. If no score is at most 1, k stays -1 and everything forms a single row.
			var nss = new List<Pair>();
			for (var i = 0; i < item_list.Count - 1; i++)
			{
				nss.Add(new Pair
					{
						i = i,
						v = item_list[i].pos.y - item_list[i + 1].pos.y
					});
			}
			nss = nss.OrderBy(x => -x.v).ToList();
			nss.Add(new Pair
				{
					i = item_list.Count - 1,
					v = 0,
				});

			var k = -1;
			var score = 1.0f;
			for (var i = 0; i < nss.Count - 1; i++)
			{
				// The divisor is floored at 1e-9 so a zero gap between items at equal y does not
				// divide by zero.
				var score0 = (nss[i + 1].v + alpha) / Mathf.Max(nss[i].v, 1e-9f);
				if (score >= score0)
				{
					k = i;
					score = score0;
				}
			}
			var hs = new HashSet<int>(nss.Take(k + 1).Select(x => x.i));

			{
				var item_list_ = new List<Item>();
				for (var i = 0; i < item_list.Count; i++)
				{
					item_list_.Add(item_list[i]);
					if (hs.Contains(i))
					{
						_items.Add(item_list_);
						item_list_ = new List<Item>();
					}
				}
				_items.Add(item_list_);

				foreach (var row in _items)
				{
					row.Sort((a, b) => a.pos.x.CompareTo(b.pos.x));
				}

				FindUpDown();
			}
		}

		/// <summary>
		/// Neighbouring rows wrap around: the top row's "up" is the bottom row, and a single row
		/// points to itself. It uses positions stored at build time.
		/// </summary>
		void FindUpDown()
		{
			for (var row = 0; row < _items.Count; row++)
			{
				var up_items = _items[(row + _items.Count - 1) % _items.Count];
				var down_items = _items[(row + 1) % _items.Count];
				foreach (var it in _items[row])
				{
					var dx_ups = up_items
						.Select(b => Mathf.Abs(it.pos.x - b.pos.x)).ToArray();
					var dx_downs = down_items
						.Select(b => Mathf.Abs(it.pos.x - b.pos.x)).ToArray();

					it.up = ArgMin(dx_ups);
					it.down = ArgMin(dx_downs);
				}
			}
		}

		/// <summary>
		/// Returns the index of the first smallest element. An empty sequence throws from First(),
		/// which the callers in Update catch.
		/// </summary>
		public static int ArgMin<T>(IEnumerable<T> l)
			where T : System.IComparable
		{
			var min_n = l.First();
			var min_i = 0;
			var i = 0;
			foreach (var n in l)
			{
				if (min_n.CompareTo(n) > 0)
				{
					min_n = n;
					min_i = i;
				}
				i++;
			}
			return min_i;
		}

		struct Pair
		{
			public int i;
			public float v;
		}

		/// 若为 true，则用 AutoNavi()
		public bool _auto_navi = true;
		/// 若_auto_navi为 true，且_auto_navi_rows>0，则用 AutoNavi(_auto_navi_rows)
		public int _auto_navi_rows;

		/// 若为 true，则光标的位置是按照相应子项的最新位置计算的；否则仅在菜单项变动或调用 SetPos() 时计算
		public bool _tracking = false;

		/// <summary>
		/// Kept across Reload and clamped whenever used, so a rebuilt menu keeps the cursor near
		/// its old row and column.
		/// </summary>
		int _cur_row;
		int _cur_col;

		public override void SetActive(bool is_active)
		{
			base.SetActive(is_active);
			if (is_active)
			{
				SetPos();
			}
		}

		/// <summary>
		/// Items are only built on the first enable; later enables reuse them and re-show the
		/// cursor at the stored position.
		/// </summary>
		void OnEnable()
		{
			if (_items.Count == 0)
			{
				Reload();
			}
			SetPos(_cur_row, _cur_col);
			ShowCursor();
		}

		void OnDisable()
		{
			HideCursor(0.4f);
		}

		void Update()
		{
			if (!_is_active)
			{
				return;
			}

			if (_items.Count > 0)
			{
				// Key sets are checked in the order up, down, prev, next, and the first pressed
				// key wins. `i` holds that set's index, or -1 if none was pressed.
				var i = -1;
				var key_sets = new[] { 
					MultiInputHelper.UP_KEYS, MultiInputHelper.DOWN_KEYS,
					MultiInputHelper.PREV_KEYS, MultiInputHelper.NEXT_KEYS,
				};
				for (var q = 0; q < 4; q++)
				{
					foreach (var key in key_sets[q])
					{
						if (Input.GetKeyDown(key))
						{
							i = q;
							break;
						}
					}
					if (i != -1)
					{
						break;
					}
				}

				if (i != -1)
				{
					switch (i)
					{
						case 0:
							// If the column lookup fails, for example on an empty sequence or
							// stale indices, `_cur_col` keeps its value but the row still moves.
							// The clamp below then fixes the column.
							try
							{
								if (_tracking)
								{
									var pos0 = _items[_cur_row][_cur_col].pos;
									// When tracking, this re-reads the target row's positions,
									// saves them on the items, and picks the nearest x instead of
									// the precomputed `up`.
									var d = _items[(_cur_row + _items.Count - 1) % _items.Count].Select((it) =>
									{
										it.pos = MultiInputHelper.GetScreenPos(it.target);
										return Mathf.Abs(pos0.x - it.pos.x);
									});
									_cur_col = ArgMin(d);
								}
								else
								{
									_cur_col = _items[_cur_row][_cur_col].up;
								}
							}
							catch (Exception)
							{
							}
							_cur_row = (_cur_row + _items.Count - 1) % _items.Count;
							break;
						case 1:
							try
							{
								if (_tracking)
								{
									var pos0 = _items[_cur_row][_cur_col].pos;
									var d = _items[(_cur_row + 1) % _items.Count].Select((it) =>
									{
										it.pos = MultiInputHelper.GetScreenPos(it.target);
										return Mathf.Abs(pos0.x - it.pos.x);
									});
									_cur_col = ArgMin(d);
								}
								else
								{
									_cur_col = _items[_cur_row][_cur_col].down;
								}
							}
							catch (Exception)
							{
							}
							_cur_row = (_cur_row + 1) % _items.Count;
							break;
						case 2:
							// Moving before column 0 wraps to the last item of the previous row,
							// and from row 0 to the last row. Next works symmetrically.
							_cur_col--;
							try
							{
								if (_cur_col < 0)
								{
									_cur_row = (_cur_row + _items.Count - 1) % _items.Count;
									_cur_col = _items[_cur_row].Count - 1;
								}
							}
							catch (Exception)
							{
							}
							break;
						case 3:
							_cur_col++;
							try
							{
								if (_cur_col > _items[_cur_row].Count - 1)
								{
									_cur_row = (_cur_row + 1) % _items.Count;
									_cur_col = 0;
								}
							}
							catch (Exception)
							{
							}
							break;
					}
					_cur_row = Mathf.Min(Mathf.Max(_cur_row, 0), _items.Count - 1);
					_cur_col = Mathf.Min(Mathf.Max(_cur_col, 0), _items[_cur_row].Count - 1);

					// The chosen item's select event fires on every key move, after the cursor has
					// been placed.
					var item = _items[_cur_row][_cur_col];
					if (_tracking)
					{
						item.pos = MultiInputHelper.GetScreenPos(item.target);
					}
					if (_mih)
					{
						_mih.SetPos(item.pos, true);
					}

					if (item.evt != null)
					{
						item.evt.eventOnSelect.Invoke();
					}
				}
			}
		}

		void LateUpdate()
		{
			if (!_is_active)
			{
				return;
			}

			// While tracking and the mouse is idle, the cursor is re-placed on the current item
			// every frame so it follows moving items.
			if (_tracking && _items.Count > 0 && _mih)
			{
				if(_mih.IsMouseIdle())
				{
					SetPos();
				}
			}
		}

		void OnDestroy()
		{
			if (_mih)
			{
				_mih.DetachNavi(this);
			}
		}

	}
}
