// Stand-in for the members of Mono.Android that the Android head calls: the app's assets are read
// from the Assets folder beside the build output, and the media player prints what it plays.
using System;
using System.IO;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Java.IO;

namespace Java.IO
{
    public class FileDescriptor
    {
        internal FileDescriptor(string path) => Path = path;

        internal string Path { get; }
    }
}

namespace Android.Content
{
    public class Context
    {
        public AssetManager Assets { get; } = new AssetManager();
    }
}

namespace Android.Content.Res
{
    public class AssetManager
    {
        static string PathOf(string fileName) => Path.Combine(AppContext.BaseDirectory, "Assets", fileName);

        public Stream Open(string fileName) => File.OpenRead(PathOf(fileName));

        /// <summary>
        /// The descriptor covers the whole file from offset zero, whereas on Android it points into
        /// the package at the asset's own offset.
        /// </summary>
        public AssetFileDescriptor OpenFd(string fileName) =>
            new AssetFileDescriptor(new FileDescriptor(PathOf(fileName)), 0, new FileInfo(PathOf(fileName)).Length);
    }

    public class AssetFileDescriptor
    {
        internal AssetFileDescriptor(FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public FileDescriptor FileDescriptor { get; }

        public long StartOffset { get; }

        public long Length { get; }

        /// <summary>The stand-in holds only the file's path, so there is no descriptor to release.</summary>
        public void Close()
        {
        }
    }
}

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>The device's part: it creates the activity and then calls OnCreate.</summary>
        internal void Create() => OnCreate(null);
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>Library resource ids are fixed up here on a phone; this stand-in loads no library resources.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}

namespace Android.Views
{
    public class View
    {
        public View(Context context) => Context = context;

        public Context Context { get; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams
        {
            public const int MatchParent = -1;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }
}

namespace Android.Widget
{
    public static class LinearLayout
    {
        public class LayoutParams : Android.Views.ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }
}

namespace Android.Media
{
    public class MediaPlayer
    {
        string _source;

        public event EventHandler Prepared;

        public void Reset() => _source = null;

        /// <summary>
        /// Keeps only the path and ignores offset and length, whereas Android's player reads just
        /// that range of the file.
        /// </summary>
        public void SetDataSource(FileDescriptor fd, long offset, long length) => _source = fd.Path;

        /// <summary>
        /// Raises Prepared at once, before returning, whereas Android prepares in the background
        /// and raises Prepared later.
        /// </summary>
        public void PrepareAsync() => Prepared?.Invoke(this, EventArgs.Empty);

        public void Start() => System.Console.WriteLine($"[audio] plays {Path.GetFileName(_source)}");
    }
}
