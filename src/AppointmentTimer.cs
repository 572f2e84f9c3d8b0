/*
 * Shows the appointment's remaining hours and minutes in a localized text, refreshed by a
 * coroutine on each half second of game time.
 */
using UnityEngine;

public class AppointmentTimer : MonoBehaviour
{
	public ZenteNix.Localization.TextLocalizer Text;
	public string AppointmentKey;
	public bool RoundUpHours;
	public bool RoundUpMinutes = true;
	
	private Appointments.Appointment appointment;
	
	private void Start()
	{
		this.appointment = PlayerSingleton.Get<Appointments>().GetAppointmentByKey(this.AppointmentKey);
		// OnEnable runs before Start, so it is repeated here once the appointment is known.
		this.OnEnable();
	}
	
	private void OnEnable()
	{
		if (this.appointment != null)
		{
			StartCoroutine("OnTimerTick");
		}
	}
	
	private System.Collections.IEnumerator OnTimerTick()
	{
		while (true)
		{
			System.TimeSpan timeOffset = System.TimeSpan.Zero;
			
			if (RoundUpMinutes)
			{
				timeOffset = timeOffset.Add(System.TimeSpan.FromMinutes(1));
			}
			
			if (RoundUpHours)
			{
				timeOffset = timeOffset.Add(System.TimeSpan.FromHours(1));
			}
			
			System.TimeSpan remaining = this.appointment.TimeRemaining + timeOffset;
			
			Text.SetReplacements(remaining.Hours, remaining.Minutes);
			
			// Waits to the next half-second mark: at Time.time 3.3, ceil(6.6) minus 6.6 is 0.4,
			// halved 0.2, resuming at 3.5.
			float timeToWait = (Mathf.Ceil(Time.time * 2) - Time.time * 2) / 2;
			
			yield return new WaitForSeconds(timeToWait);
		}
	}
}
