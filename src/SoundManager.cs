/*
 * Plays short audio cues from one static, shared state. Initialize sets use_xaudio2 and, on that
 * path, creates an XAudio2 engine, a stereo 44.1 kHz mastering voice and a stream decoded once
 * from a WAV file; otherwise it opens the file through NAudio. PlaySound then replays that loaded
 * data for every cue except Answer, which plays its own file synchronously through SoundPlayer.
 * Initialize must run before SetVolume or PlaySound, and Uninitialize releases the stream and the
 * engine.
 */
using System;
using System.IO;
using System.Media;
using NAudio.Wave;
using SharpDX;
using SharpDX.Multimedia;
using SharpDX.XAudio2;

namespace FlashAnzanKyogi
{
    public class SoundManager
    {
        public enum SoundType
        {
            StartUp,
            LevelDisplay,
            CoundDown,
            Flash,
            EnterAnswer,
            Answer,
        }
		private static bool use_xaudio2 = true;
        private const string COUNTDOWN_SOUND_PATH = "./sounds/Cbc1.wav";
        private const string FLASH_SOUND_PATH = "./sounds/Cbc1.wav";

        private static MasteringVoice masteringVoice = null;
        private static XAudio2 xaudio2 = null;
        private static SoundStream stream = null;
        private static WaveStream audioStream = null;

        public static void Initialize()
        {
			use_xaudio2 = true;
			if( use_xaudio2 ){
				xaudio2 = new XAudio2();
				masteringVoice = new MasteringVoice( xaudio2, 2, 44100 );

				// The file is read once here; each later play rewinds and resubmits this same
				// stream.
				stream = new SoundStream( File.OpenRead( "./sounds/Cbc1.wav" ) );
			}else{
				audioStream = new WaveFileReader( "./sounds/Cbc1.wav" );
			}
        }
        
        public static void Uninitialize()
        {
			if( stream != null ){
				stream.Dispose();
				stream = null;
			}
			if( use_xaudio2 ){
				if( xaudio2 != null ){
					// The mastering voice is disposed only when the engine exists, and before it;
					// after Uninitialize, SetVolume and PlaySound must not be called without a new
					// Initialize.
					masteringVoice.Dispose();
					xaudio2.Dispose();
				}
			}
        }

        public static void SetVolume( float volume )
        {
            // The mastering voice feeds all output, so this one call scales every cue; the voice
            // is null until Initialize has run.
            masteringVoice.SetVolume( volume );
        }

        public static void PlaySoundFile( string path, bool sync = false )
        {
            SoundPlayer sp = new SoundPlayer( path );
            if ( sync )
            {
                // PlaySync blocks the calling thread until the file has finished playing.
                sp.PlaySync();
            }
            else
            {
                sp.Play();
            }
        }

        public static void PlaySound( SoundManager.SoundType soundType )
        {
            if ( soundType == SoundType.Answer )
            {
                // With one entry, Next(1) can only return 0, so this file plays each time; more
                // paths would give a random pick among them.
                string[] list = { "./sounds/1-1.WAV" };
                Random random = new Random();
                int n = random.Next( list.Length );
                PlaySoundFile( list[n], true );
            }
            else {
				if( use_xaudio2 ){
					SoundManager.PlaySoundStream( xaudio2, stream );
				}else{
					// Each call makes its own WaveOut, rewinds the shared reader to the start and
					// disposes the player once playback stops.
					WaveOut player = new WaveOut { DesiredLatency = 100 };
					player.Init( audioStream );
					audioStream.Seek( 0, SeekOrigin.Begin );
					player.Play();
					player.PlaybackStopped += ( (sender, e) => {
						player.Dispose();
					});
				}
            }
        }

        private static void PlaySoundStream(XAudio2 device, SoundStream stream )
        {
            stream.Seek(0, SeekOrigin.Begin);

            // One buffer spans the whole stream length and is flagged EndOfStream, so BufferEnd
            // fires once, when this single buffer has played.
            AudioBuffer buffer = new AudioBuffer
            {
                Stream = stream.ToDataStream(),
                AudioBytes = (int)stream.Length,
                Flags = BufferFlags.EndOfStream
            };

            SharpDX.Multimedia.WaveFormat waveFormat = stream.Format;

            // A new source voice is made for each play, so overlapping cues can sound together.
            // When its buffer has played, the voice and the buffer's stream are released off the
            // engine's callback thread.
            SourceVoice sourceVoice = new SourceVoice(device, waveFormat, true);
            sourceVoice.BufferEnd += (context) => System.Threading.Tasks.Task.Run(() =>
            {
                sourceVoice.DestroyVoice();
                sourceVoice.Dispose();
                buffer.Stream.Dispose();
            });
            sourceVoice.SubmitSourceBuffer(buffer, stream.DecodedPacketsInfo);
            sourceVoice.Start();
        }
    }
}
