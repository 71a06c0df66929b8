// Stand-in for XNA Framework 3.1: ContentManager. Load<T>(name) opens RootDirectory/name.xnb
// ('\' or '/' separators; a relative RootDirectory is taken from the program's base directory)
// and throws ContentLoadException when it is missing. Graphics/media assets (Texture2D,
// SpriteFont, Effect, Model, Video) come back as blank objects; any other T is read by the
// project's ContentTypeReader<T> (found by reflection) from the file's stream. Loads are cached
// per name until Unload.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
	/// <summary>
	/// Assets are cached under their slash-normalised, case-insensitive name and located as
	/// RootDirectory/name.xnb, but the file's contents are not decoded the XNA way: graphics and
	/// media types come back blank whatever the file holds, and any other type goes to the first
	/// concrete ContentTypeReader&lt;T&gt; found by reflection, which reads the raw file from its
	/// first byte. XNA instead reads the .xnb header and uses the type readers listed there.
	/// </summary>
	public class ContentManager : IDisposable
	{
		private readonly IServiceProvider serviceProvider;
		private readonly Dictionary<string, object> loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private string rootDirectory = string.Empty;

		public ContentManager(IServiceProvider serviceProvider)
			: this(serviceProvider, string.Empty)
		{
		}

		public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			this.serviceProvider = serviceProvider;
			RootDirectory = rootDirectory;
		}

		public string RootDirectory
		{
			get { return rootDirectory; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				rootDirectory = value;
			}
		}

		public virtual T Load<T>(string assetName)
		{
			if (string.IsNullOrEmpty(assetName))
				throw new ArgumentNullException("assetName");
			string key = Normalize(assetName);
			object cached;
			if (loaded.TryGetValue(key, out cached))
			{
				if (cached is T)
					return (T)cached;
				throw new ContentLoadException("Error loading \"" + assetName + "\". It was already loaded as " + cached.GetType().Name + ", not " + typeof(T).Name + ".");
			}

			string path = FilePath(key);
			if (!File.Exists(path))
				throw new ContentLoadException("Error loading \"" + assetName + "\". File not found (" + path + ").");

			T asset = ReadAsset<T>(assetName, path);
			loaded[key] = asset;
			return asset;
		}

		public virtual void Unload()
		{
			foreach (object asset in loaded.Values)
			{
				IDisposable disposable = asset as IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
			loaded.Clear();
		}

		public void Dispose()
		{
			Unload();
			GC.SuppressFinalize(this);
		}

		// The full path of an asset's .xnb file.
		internal string FilePath(string assetName)
		{
			string root = rootDirectory;
			if (!Path.IsPathRooted(root))
				root = Path.Combine(AppContext.BaseDirectory, root);
			return Path.Combine(root, Normalize(assetName) + ".xnb");
		}

		private static string Normalize(string assetName)
		{
			return assetName.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
		}

		private static T ReadAsset<T>(string assetName, string path)
		{
			Type type = typeof(T);
			// Graphics and media assets are blank placeholders.
			if (type == typeof(Texture2D)) return (T)(object)new Texture2D();
			if (type == typeof(SpriteFont)) return (T)(object)new SpriteFont();
			if (type == typeof(Effect)) return (T)(object)new Effect();
			if (type == typeof(Model)) return (T)(object)new Model();
			if (type == typeof(Video)) return (T)(object)new Video();

			ContentTypeReader<T> reader = FindReader<T>();
			if (reader == null)
				throw new ContentLoadException("Error loading \"" + assetName + "\". No ContentTypeReader<" + type.Name + "> was found.");
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
				using (ContentReader input = new ContentReader(stream))
				{
					return reader.Read(input, default(T));
				}
			}
			catch (ContentLoadException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
			}
		}

		// Looks through the loaded assemblies (then the ones they reference) for a concrete
		// ContentTypeReader<T> with a parameterless constructor.
		private static ContentTypeReader<T> FindReader<T>()
		{
			Type readerType = FindReaderType(typeof(ContentTypeReader<T>), AppDomain.CurrentDomain.GetAssemblies());
			if (readerType == null)
			{
				List<Assembly> referenced = new List<Assembly>();
				foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (AssemblyName name in SafeReferences(assembly))
					{
						try
						{
							referenced.Add(Assembly.Load(name));
						}
						catch (Exception)
						{
						}
					}
				}
				readerType = FindReaderType(typeof(ContentTypeReader<T>), referenced.ToArray());
			}
			if (readerType == null)
				return null;
			return (ContentTypeReader<T>)Activator.CreateInstance(readerType, true);
		}

		private static Type FindReaderType(Type baseType, Assembly[] assemblies)
		{
			foreach (Assembly assembly in assemblies)
			{
				if (assembly.IsDynamic)
					continue;
				foreach (Type type in SafeTypes(assembly))
				{
					if (type == null || type.IsAbstract || type.ContainsGenericParameters)
						continue;
					if (baseType.IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
						return type;
				}
			}
			return null;
		}

		private static Type[] SafeTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types;
			}
			catch (Exception)
			{
				return Type.EmptyTypes;
			}
		}

		private static AssemblyName[] SafeReferences(Assembly assembly)
		{
			try
			{
				return assembly.GetReferencedAssemblies();
			}
			catch (Exception)
			{
				return new AssemblyName[0];
			}
		}
	}
}
