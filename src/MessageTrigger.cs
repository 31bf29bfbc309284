/*
 * When a collider tagged triggeredByTag enters, sends the named message to the entering object if
 * messageOther is set, then to every target, then to the default receiver.
 */
using UnityEngine;

public class MessageTrigger : MonoBehaviour 
{
	public string message;
	public bool messageOther;
	
	public GameObject[] targets;
	public GameObject defaultReceiver;
	
	public string triggeredByTag = "Player";
	public string defaultRecieverName = string.Empty;
	
	void Start () 
	{
		// A name lookup replaces any receiver assigned in the inspector, and leaves null if no
		// object has that name.
		if(!string.IsNullOrEmpty(defaultRecieverName))
			defaultReceiver = GameObject.Find(defaultRecieverName);
	}
	
	void OnTriggerEnter( Collider other )
	{
		if(other.tag != triggeredByTag)
			return;

		if(messageOther)
			other.gameObject.SendMessage( message );
		
		foreach(GameObject obj in targets)
			obj.SendMessage( message );
		
		if(defaultReceiver)
			defaultReceiver.SendMessage( message );
	}
}
