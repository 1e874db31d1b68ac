using UnityEngine;

public class SC_ShopScreen : MonoBehaviour
{
    public static SC_ShopScreen Instance { get; private set; }

    [SerializeField]
    private GameObject go_notificationIcon;
    [SerializeField]
    private int i_price = 500;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The dot shows once the saved coins can pay for the shop's item.
    /// </summary>
    public void UpdateNotificationIcon()
    {
        go_notificationIcon.SetActive(SC_SaveManager.saveContainer.i_coins >= i_price);
    }
}
