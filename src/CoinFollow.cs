/*
 * Shows a long-jump coin gain as "+amount" on its label, then pops that label.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinFollow : MonoBehaviour
{
    [SerializeField]
    private Text txt_amount;

    public void PlayAnimationLongJump(int amount)
    {
        txt_amount.text = "+" + amount;
        StartCoroutine(UIManager.Instance.ObjectPop(0.3f, txt_amount.transform));
    }
}
