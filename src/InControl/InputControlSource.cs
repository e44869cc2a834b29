namespace InControl
{
	/// <summary>
	/// Represents the state of an input device parameter.
	/// </summary>
	public interface InputControlSource
	{
		/// <summary>
		/// Get the input's value as a float between -1.0 and 1.0.
		/// </summary>
		float GetValue(InputDevice inputDevice);

		/// <summary>
		/// Get whether the input is pressed or nonzero.
		/// </summary>
		bool GetState(InputDevice inputDevice);
	}

	/// <summary>
	/// This is listener for the alternate input binding mode.
	/// </summary>
	public interface BindingSourceListener
	{
		/// <summary>
		/// Reset this instance and start listening.
		/// Typically sets up variables.
		/// </summary>
		void Reset();

		/// <summary>
		/// This method evaluates the given input device to
		/// determine if a binding can be made from its state.
		/// It is called every frame during the update cycle.
		/// </summary>
		BindingSource Listen( BindingListenOptions listenOptions, InputDevice device );
	}
}
