/*
 * Loops the alpha of a legacy Text, or otherwise a TextMeshPro label, between its current value
 * and zero, with each half-cycle taking speed seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class GUITextBlink : MonoBehaviour {

    Text t;
    TextMeshProUGUI tmpT;


    public float speed = 1f;

    void Awake()
    {
        t = GetComponent<Text>();
        tmpT = GetComponent<TextMeshProUGUI>();
	}
	
	// Use this for initialization
	void Start () {
		if(t){
			t.DOFade(0f, speed).SetLoops(-1, LoopType.Yoyo);
		}else if(tmpT != null){
			tmpT.DOFade(0f, speed).SetLoops(-1, LoopType.Yoyo);
		}
	}
}
