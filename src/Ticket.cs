/*
 * When a collider tagged "Car" enters the trigger, the ticket hides itself and adds one to
 * SlingGameManager's encrypted ticket count.
 */
using UnityEngine;

public class Ticket : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Car"))
        {
            gameObject.SetActive(false);
            EncryptedGameVariable tickets = Singleton<SlingGameManager>.Instance.CurrentTickets;
            tickets.EncryptedVariable = (tickets.GetDecryptedFloat + 1f).ToString();
        }
    }
}
