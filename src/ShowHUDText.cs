/*
 * Adds a HUDText hint from Start, OnEnable or Update, at most once per ten seconds, while fewer
 * than ten Show calls have been made.
 */
using UnityEngine;

public class ShowHUDText : MonoBehaviour 
{	
	public string message;
	public float duration;
	public Color textColor;
	public HUDText ht;
	public bool onStart = false;
	public bool onEnable = false;
	private float lastTime;
	
	public int showCounter;
	
	public void Start()
	{
		if (onStart)
			Show();
		// Backdating by three seconds makes Update's first repeat come about seven seconds after
		// Start.
		lastTime = Time.time - 3.0f;
	}
	
	public void OnEnable()
	{
		if (onEnable)
			Show();
	}
	
	public void Show()
	{
		if (showCounter < 10)
		if (Time.time - lastTime > 10.0f)
		{
			print("show hint: " + name);
			ht.Add(message, textColor, duration);
			lastTime = Time.time;
		}
		// Increments even when throttled, so skipped calls also count toward the ten.
		showCounter++;
	}
	
	public void Update()
	{
		if (gameObject.activeSelf)
		if (showCounter < 10)
		if (Time.time - lastTime > 10.0f)
			Show();
	}
}
