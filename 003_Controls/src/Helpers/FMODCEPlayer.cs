/*
 * Wraps the FSOUND functions of the native fmodce.dll: stream and sample control, channel volume
 * and pause, mixer and buffer setup, init and close, and error lookup. Every handle and string
 * crosses the boundary as IntPtr, so callers must keep native resources paired themselves, such as
 * closing each opened stream and calling FSOUND_Close after FSOUND_Init. The two helpers turn a
 * file name into a pinned, zero-terminated byte buffer and return its address, the form
 * FSOUND_Stream_Open takes through its data parameter.
 */
namespace Helpers {
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class FMODCEPlayer {
        [DllImport("fmodce.dll")]
        public static extern IntPtr FSOUND_GetDriverName(int id);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_SetMixer(int mixer);
        [DllImport("fmodce.dll")]
        public static extern uint FSOUND_Sample_GetMode(IntPtr stream);
        [DllImport("fmodce.dll")]
        public static extern uint FSOUND_Stream_GetMode(IntPtr stream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Sample_SetMode(IntPtr stream, uint mode);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetMode(IntPtr stream, uint mode);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetLoopCount(IntPtr stream, int count);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_SetLoopMode(int channel, uint loopmode);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetLoopPoints(IntPtr stream, uint loopstart, uint loopend);
        [DllImport("fmodce.dll")]
        public static extern void FSOUND_Sample_Free(IntPtr sptr);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_Close(IntPtr stream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Sample_SetDefaults(IntPtr sptr, int deffreq, int defvol, int defpan, int defpri);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Sample_Lock(IntPtr sptr, int offset, int length, IntPtr ptr1, IntPtr ptr2, IntPtr len1, IntPtr len2);
        [DllImport("fmodce.dll")]
        public static extern IntPtr FSOUND_Stream_GetSample(IntPtr fstream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetBufferSize(int ms);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Init(int mixrate, int maxsoftwarechannels, int flags);
        [DllImport("fmodce.dll")]
        public static extern int FSOUND_Stream_GetLength(IntPtr fstream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_SetPaused(int channel, bool paused);
        [DllImport("fmodce.dll")]
        public static extern int FSOUND_Stream_GetLengthMs(IntPtr fstream);
        [DllImport("fmodce.dll")]
        public static extern uint FSOUND_Stream_GetPosition(IntPtr fstream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_SetVolume(int channel, int vol);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_SetVolumeAbsolute(int channel, int vol);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetTime(IntPtr stream, int ms);
        /// <summary>
        /// Here data is passed as a raw address, so a file name must first go through
        /// FMOD_getStream.
        /// </summary>
        [DllImport("fmodce.dll")]
        public static extern IntPtr FSOUND_Stream_Open(IntPtr data, int mode, int offset, int length);
        [DllImport("fmodce.dll")]
        public static extern int FSOUND_Stream_Play(int channel, IntPtr fstream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetPosition(IntPtr fstream, uint position);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_Stop(IntPtr fstream);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_SetBufferSize(int buferSize);
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_StopSound(int channel);
        [DllImport("fmodce.dll")]
        public static extern int FSOUND_GetError();
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Close();
        /// <summary>
        /// callBack is a bare function pointer, so a delegate passed here has to be converted and
        /// kept referenced by the caller for as long as the stream can invoke it.
        /// </summary>
        [DllImport("fmodce.dll")]
        public static extern bool FSOUND_Stream_SetEndCallback(IntPtr fstream, IntPtr callBack, IntPtr userData);

        public static IntPtr FMOD_getStream(string filename) {
            // The file name is lower-cased and a trailing zero is appended, so native code reads a
            // terminated string in the system's default code page.
            byte[] byteArray = Encoding.Default.GetBytes(filename.ToLower() + "\0");
            // The array is pinned so the collector cannot move it; the handle is neither freed nor
            // returned, so the buffer stays pinned and its address stays valid.
            var filenamePtr = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
            // On a runtime with major version 1, the returned address is moved 4 bytes past the
            // pinned object's address; otherwise it is returned as is.
            if (Environment.Version.Major == 1)
                return new IntPtr(filenamePtr.AddrOfPinnedObject().ToInt32() + 4);
            return filenamePtr.AddrOfPinnedObject();
        }

        public static IntPtr FMOD_getStream_old(string filename) {
            byte[] byteArray = Encoding.Default.GetBytes(filename + "\0");
            var filenamePtr = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
            // This makes the same address choice as FMOD_getStream, but the name keeps its
            // original case.
            var fullName = (Environment.Version.Major == 1) ? new IntPtr(filenamePtr.AddrOfPinnedObject().ToInt32() + 4) : filenamePtr.AddrOfPinnedObject();
            // The pin is released before the address is returned.
            if (filenamePtr.IsAllocated)
                filenamePtr.Free();
            return fullName;
        }
    }
}
