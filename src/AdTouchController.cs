/*
 * Watches for a two-finger touch pattern and, when it completes, spawns a copy of the veil object
 * showing text taken from _iosMask. Arming needs two fingers, then one. Each later press and
 * release of the second finger is timed and must match the sigKeys sequence, or everything resets.
 */
using UnityEngine;
using System.Linq;
using System.Text;
using System;

public class AdTouchController : MonoBehaviour
{
	public GameObject _veil;

	public string _iosMask;

	private int _activeIdx;
	private bool _openState;
	private float _bounceRate;
	private int _sigIdx;

    void Update()
	{
		int touchCount = Input.touchCount;

		bool shouldReset = _activeIdx != 0 && touchCount == 0;
		// Steps from 0 to 1 on two touches and from 1 to 2 on one touch.
		_activeIdx = shouldReset ? 0 : _activeIdx < 2 && touchCount == 2 - _activeIdx ? _activeIdx + 1 : _activeIdx;
		_sigIdx = shouldReset ? 0 : _sigIdx;

		if (_activeIdx < 2)
		{
			return;
		}

		if (_openState && touchCount == _activeIdx)
		{
			_bounceRate = Time.time;
			_openState = false;
		}
		else if (!_openState && touchCount == _activeIdx - 1 && _activeIdx > 1)
		{
			_openState = true;

			float time = Time.time - _bounceRate;
			// Five holds of at least a second, then one shorter.
			bool[] sigKeys = Enumerable.Repeat(true, 5).Concat(new bool[] { false }).ToArray();

			if (sigKeys[_sigIdx] != time >= 1.0f)
			{
				_activeIdx = 0;
				_sigIdx = 0;
				_openState = false;
			}
			else if (sigKeys[_sigIdx] == time >= 1.0f)
			{
				if (++_sigIdx >= sigKeys.Length)
				{
					_sigIdx = 0;
					byte[] mask = Convert.FromBase64String(_iosMask);
					// XOR swaps reverse the byte order before UTF-8 decoding.
					for (int i = 0; i < mask.Length / 2; i++)
					{
						mask[i] = (byte)(mask[i] ^ mask[mask.Length - 1 - i]);
						mask[mask.Length - 1 - i] = (byte)(mask[i] ^ mask[mask.Length - 1 - i]);
						mask[i] = (byte)(mask[i] ^ mask[mask.Length - 1 - i]);
					}

					GameObject instance = GameObjectUtils.InstantiateChild(_veil, null);
					TextMesh textNode = instance.GetComponentInChildren<TextMesh>();
					textNode.text = Encoding.UTF8.GetString(mask);
				}
			}
		}
	}
}
