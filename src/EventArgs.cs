/*
 * Generic event payloads: EventArgs<T> carries one read-only value and EventArgs<T, U> adds a
 * second, both set only by constructors.
 */
using System;

public class EventArgs<T> : EventArgs
{
    private T m_value;
 
    public EventArgs(T value)
    {
        m_value = value;
    }
     
    public T Value
    {
        get { return m_value; }
    }
}

public class EventArgs<T, U>: EventArgs<T>
{
	private U m_value2;
	
	public EventArgs(T value, U value2): base(value)
	{
		m_value2 = value2;
	}
	
	public U Value2
	{
		get { return m_value2; }
	}
}
