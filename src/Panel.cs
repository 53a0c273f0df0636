/*
 * Provides small Transform and Button extensions and the Panel base that every screen derives
 * from. Panels share one static stack: Show pushes the panel, plays the previous top out and sets
 * Game's shared title, logo, back button, bar and player info, while Hide pops entries and shows
 * the new top. Each transition raises Game.BlockTouchCount when it starts and lowers it when its
 * animation coroutine ends, so input stays blocked while any panel is moving.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public static class VectorHelper
{
	/// <summary>
	/// Copies localPosition, changes one axis and writes it back, since a field of the returned
	/// struct can't be set in place.
	/// </summary>
	public static void ChangePositionX(this Transform t, float x)
	{
		Vector3 old = t.localPosition;
		old.x = x;
		t.localPosition = old;
	}
	public static void ChangePositionY(this Transform t, float y)
	{
		Vector3 old = t.localPosition;
		old.y = y;
		t.localPosition = old;
	}
}
public static class ButtonHelper
{
	public static void Show(this Button btn, Panel p)
	{
		btn.onClick.AddListener(() =>
		{
			p.Show();
		});
	}
	public static void Show(this Button btn,Panel p, object passData)
	{
		btn.onClick.AddListener(() =>
		{
			p.Show(passData);
		});
	}
}

/// <summary>
/// 游戏中的界面窗口基类。
/// </summary>
public abstract class Panel : MonoBehaviour
{
	[HeaderAttribute("Panel")]
	public Button connectButton;
	public string title;
	public bool showLogo;
	public bool showPlayerInfo = true;
	public bool showBackBtn = true;
	public bool showBar = true;
	public Panel backToPanel;
	public float delayInAnimation;
	/// <summary>
	/// Set by Show(object) for the derived panel to read in OnShow.
	/// </summary>
	protected object passData;
	List<TweenAnimation> animations;

	public void Awake()
	{
		animations = new List<TweenAnimation>(GetComponentsInChildren<TweenAnimation>());
	}
	public static Stack<Panel> stackPanel = new Stack<Panel>();
	public virtual void OnShow()
	{

	}
	public virtual void OnClose()
	{

	}
	public virtual void OnShowFinish()
	{

	}
	public virtual void OnCloseFinish()
	{

	}
	public void BindButton()
	{
		if (connectButton)
		{
			connectButton.onClick.AddListener(() =>
			{
				Show();
			});
		}
	}
	public void Show(object passData)
	{
		this.passData = passData;
		Show();
	}
	/// <summary>
	/// 显示面板。
	/// </summary>
	public void Show()
	{
		// One count covers this panel's show animation, and a second is added below when an
		// earlier top panel must play out.
		Resources.UnloadUnusedAssets();
		Game.BlockTouchCount++;
		gameObject.SetActive(true);
		Game.Logo = showLogo ;
		Game.ShowBackButton = showBackBtn;
		Game.Title = title;
		Game.ShowBar = showBar;
		Game.ShowPlayerInfo = showPlayerInfo;
		// The previous top only plays out here; it stays on the stack so Hide can return to it.
		if (stackPanel.Count != 0 && stackPanel.Peek() != this)
		{
			Game.BlockTouchCount++;
			stackPanel.Peek().OnClose();
			stackPanel.Peek().StartCoroutine(stackPanel.Peek()._RunHideAnimation());
		}
		if (stackPanel.Count == 0 || stackPanel.Peek() != this)
		{
			stackPanel.Push(this);
		}
		OnShow();
		StartCoroutine(_RunShowAnimation(delayInAnimation));
	}
	/// <summary>
	/// Waits the delay, plays every child tween in, then waits for the longest one plus 0.1 s
	/// before releasing the touch block, so tweens of 0.3 and 0.5 s release after 0.6 s.
	/// </summary>
	IEnumerator _RunShowAnimation(float time)
	{
		if (time != 0)
		{
			yield return new WaitForSeconds(time);
		}
		float playTime = 0;
		for (int i = 0; i < animations.Count; i++)
		{
			playTime = Mathf.Max(playTime, animations[i].time);
			animations[i].PlayIn();
		}
		yield return new WaitForSeconds(playTime + 0.1f);

		Game.BlockTouchCount--;
		OnShowFinish();
	}
	/// <summary>
	/// A count above zero pops that many entries. Otherwise, an unset backToPanel pops one, and a
	/// set one pops until it is on top. With the stack Main, A, B, hiding B when its backToPanel is
	/// Main pops both B and A and shows Main.
	/// </summary>
	public void Hide(int count = 0)
	{
		Game.BlockTouchCount++;
		if (count != 0)
		{
			for (int i = 0; i < count; ++i)
			{
				if (stackPanel.Count == 0) break;
				stackPanel.Pop();
			}
		}
		else
		{
			if (stackPanel.Count != 0 && backToPanel == null)
			{
				stackPanel.Pop();
			}
			else
			{
				while (stackPanel.Count != 0 && stackPanel.Peek() != backToPanel)
				{
					stackPanel.Pop();
				}
			}
		}
		// The new top is shown, or main when the stack ran empty. Its Show doesn't play this panel
		// out, since this panel is no longer on top.
		if (stackPanel.Count != 0) stackPanel.Peek().Show();
		else
		{
			Game.instance.main.Show();
		}
		OnClose();
		// A coroutine can't start on an inactive object, so the panel is activated to run its hide
		// animation.
		if (!gameObject.activeInHierarchy)
		{
			gameObject.SetActive(true);
		}
		StartCoroutine(_RunHideAnimation());
	}
	IEnumerator _RunHideAnimation()
	{
		float playTime = 0;
		for (int i = 0; i < animations.Count; i++)
		{
			playTime = Mathf.Max(playTime, animations[i].time);
			animations[i].PlayOut();
		}
		yield return new WaitForSeconds(playTime + 0.1f);
		gameObject.SetActive(false);
		Game.BlockTouchCount--;
		OnCloseFinish();
	}
}
