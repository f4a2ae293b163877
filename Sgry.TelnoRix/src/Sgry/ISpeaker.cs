/*
 * Text comes in through Speak and SpeakSub; Stop and Wait take no arguments.
 */
namespace Sgry
{
	public interface ISpeaker
	{
		void Speak( string message );
		void SpeakSub( string message );
		void Stop();
		void Wait();
	}
}
