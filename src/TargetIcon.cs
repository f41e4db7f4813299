/*
 * Bobs a marker up and down forever, hiding it on enable after the tutorial unless classic mode is
 * first played, or after a delay.
 */
using UnityEngine;
using DG.Tweening;

public class TargetIcon : MonoBehaviour
{
	void OnEnable()
	{
		if(SaveManager.Instance.state.isTutorialFinished && !GameManager.Instance.isFirstPlayForClassicMode)
			gameObject.SetActive(false);
	}

	void Start()
	{
		// Bob height scales with x scale: at scale 0.5 it rises 1 unit, then yoyos back.
		transform.DOLocalMoveY(2f * transform.localScale.x, 0.5f)
			.SetRelative()
			.SetLoops(-1, LoopType.Yoyo);
	}

	public void Deactivate(float time)
	{
		DOVirtual.DelayedCall(time, () => {
			gameObject.SetActive(false);
		});
	}
}
