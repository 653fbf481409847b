/*
 * Keeps a clock anchored to a synchronized server time. Now adds the real seconds elapsed since
 * the last sync, and the sync time's offset is kept for display.
 */
using System;
using UnityEngine;

/// <summary>
/// Add new class containing DateTime.Now, 
/// so the Daylight Savings Time will be on the client side as we desire.
/// </summary>
public class RemoteDateTime
{
	public RemoteDateTime( DateTimeOffset time )
	{
		this.LastSynchronizedTime = time;
	}

	public static readonly DateTimeOffset Epoch = new DateTimeOffset( 1970, 1, 1, 0, 0, 0, TimeSpan.Zero );

	private DateTimeOffset _LastSynchronizedTime;

	public DateTimeOffset LastSynchronizedTime
	{
		get{ return this._LastSynchronizedTime; }
		set {
			this._LastSynchronizedTime = value;
			this._LastSynchronizedTimestamp = Time.realtimeSinceStartup;
		}
	}

	public TimeSpan UtcOffset
	{
		get{ return this._LastSynchronizedTime.Offset; }
	}

	private float _LastSynchronizedTimestamp;

	private float Timepass
	{
		get{ return Time.realtimeSinceStartup - this._LastSynchronizedTimestamp; }
	}

	public DateTimeOffset Now
	{
		get {
			// E.g. if synced at 12:00:00, then 90.5 real seconds later Now is 12:01:30.5.
			return this._LastSynchronizedTime.AddSeconds ((double)Timepass);
		}
	}

	public DateTimeOffset ConvertUnixTime( long timestamp ){
		return Epoch.AddSeconds( timestamp ).ToOffset( this.UtcOffset );
	}

	public long TimeStamp
	{
		get{
			// DateTimeOffset subtraction compares UTC instants, so the result is Now's Unix
			// seconds, truncated by the cast.
			DateTimeOffset utcTime = this.Now.ToOffset( -UtcOffset );
			TimeSpan timeSpan = utcTime - Epoch;
			return (long)timeSpan.TotalSeconds;
		}
	}

}
