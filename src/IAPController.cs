/*
 * Sends a purchase request for productId to IAPManager when the attached Button is clicked, and
 * logs the outcome from IAPManager's events, which it subscribes to on every enable.
 */
using UnityEngine;
using UnityEngine.UI;
using SIS;

public class IAPController : MonoBehaviour
{
    Button componentButton;
    public string productId;
    // Start is called before the first frame update
    void Start()
    {
        componentButton = GetComponent<Button>();
        componentButton.onClick.AddListener(() => 
        { 
            Purchase(productId);
        });

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Purchase(string name)
    {
        Debug.Log(name);
        IAPManager.PurchaseProduct(name);
    }

    private void OnEnable()
    {
        IAPManager.purchaseSucceededEvent += PurchaseSuccess;
        IAPManager.purchaseFailedEvent += PurchaseFailed;

    }

    public void PurchaseFailed(string error)
    {
        print("ads hasn't removed");
    }

    public void PurchaseSuccess(string id)
    {
        // Matches by substring, so any product id containing no_ads counts.
        if (id.Contains("no_ads"))
        {
            print("ads removed");
        }
    }

}
