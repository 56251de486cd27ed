using System;
using System.Threading;
using Android.Media;
using caltarix.Common;
using Xamarin.Forms;

[assembly: Dependency(typeof(caltarix.Droid.TapHelper))]
namespace caltarix.Droid
{
    /// <summary>
    /// Listens to the microphone on a background thread and sends "TAP_DETECTED" for each clap: a
    /// 10 ms block whose loudest sample passes Soglia, at least PausaMs after the previous clap.
    /// </summary>
    public class TapHelper : ITapHelper
    {
        const int Frequenza = 44100;

        const int Soglia = 10000;

        const int PausaMs = 100;

        CancellationTokenSource ascolto;

        public void Start()
        {
            Stop();
            ascolto = new CancellationTokenSource();
            var token = ascolto.Token;
            new Thread(() => Ascolta(token)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            ascolto?.Cancel();
            ascolto = null;
        }

        void Ascolta(CancellationToken token)
        {
            var buffer = new short[Frequenza / 100];
            int dimensione = Math.Max(AudioRecord.GetMinBufferSize(Frequenza, ChannelIn.Mono, Encoding.Pcm16bit), buffer.Length * 2);
            var recorder = new AudioRecord(AudioSource.Mic, Frequenza, ChannelIn.Mono, Encoding.Pcm16bit, dimensione);
            // Positions in samples, so the dead time follows the recording's own clock.
            long letti = 0;
            long ultimoBattito = -Frequenza;
            recorder.StartRecording();
            while (!token.IsCancellationRequested)
            {
                int n = recorder.Read(buffer, 0, buffer.Length);
                int picco = 0;
                for (int i = 0; i < n; i++)
                    picco = Math.Max(picco, Math.Abs((int)buffer[i]));
                if (picco > Soglia && (letti - ultimoBattito) * 1000 >= PausaMs * Frequenza && !token.IsCancellationRequested)
                {
                    ultimoBattito = letti;
                    MessagingCenter.Send<Object>(this, "TAP_DETECTED");
                }
                letti += Math.Max(n, 0);
            }
            recorder.Stop();
            recorder.Release();
        }
    }
}
