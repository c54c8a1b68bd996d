/*
 * Creates a named, initially unowned mutex for a channel name. The name is built by replacing path
 * separator characters with '?', adding the "UnitTestRunner-" prefix and cutting the result to 260
 * characters. Because the mapping is fixed, processes that pass the same channel name open the
 * same system mutex.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace CR_UnitTestRunner
{
    public sealed class MutexHelper
    {
        private static string ReplacePathCharacters(string fileName)
        {
            //
            // Replace any characters that may cause issues with the path separator
            // with a simple '?', using a string builder for efficiency.
            //
            StringBuilder builder = new StringBuilder(fileName);
            // All four separator characters become '?', so "a/b:c" turns into "a?b?c".
            builder.Replace(Path.AltDirectorySeparatorChar, '?');
            builder.Replace(Path.DirectorySeparatorChar, '?');
            builder.Replace(Path.PathSeparator, '?');
            builder.Replace(Path.VolumeSeparatorChar, '?');
            return builder.ToString();
        }

        private static String GetMutexName(String channelName)
        {  
            //
            // Take the channelName passed in and append a "UnitTestRunner-" prefix in order to compose
            // the name of the mutex used for communicating.
            //
            String baseMutexName = "UnitTestRunner-" + ReplacePathCharacters(channelName);

            //
            // The mutex name must be less than MAX_PATH (260) characters, so trim
            // off the channel name to conform to this limitation.
            //
            if (baseMutexName.Length > 260) baseMutexName = baseMutexName.Substring(0, 260);
            return baseMutexName;
        }

        public static Mutex AcquireMutex(String channelName)
        {
            String name = GetMutexName(channelName);
            // Passing false means the caller does not own the mutex yet and must wait on it before
            // entering the guarded section.
            return new Mutex(false, name);
        }
    }
}
