using System;

// A timer's end time held by reference, so a speed-up shortens every holder's timer at once.
public class DateTimeWrapper
{
	public DateTime time;

	public DateTimeWrapper() { }

	public DateTimeWrapper(DateTime time)
	{
		this.time = time;
	}

	public void SubtractMinutes(float minutes)
	{
		time = time.AddMinutes(-minutes);
	}

	// A missing timer reads as long past.
	public static implicit operator DateTime(DateTimeWrapper w)
	{
		return (object)w == null ? DateTime.MinValue : w.time;
	}

	public override string ToString()
	{
		return time.ToString();
	}
}
