// Stand-in for XNA Framework 3.1: models (plain; a blank model has no meshes and one Root bone).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
	// One bone: a transform relative to its parent.
	public sealed class ModelBone
	{
		internal ModelBone(string name, int index, ModelBone parent, Matrix transform)
		{
			Name = name;
			Index = index;
			Parent = parent;
			Transform = transform;
			Children = new ModelBoneCollection(new List<ModelBone>());
		}

		public string Name { get; private set; }

		public int Index { get; private set; }

		public ModelBone Parent { get; private set; }

		public ModelBoneCollection Children { get; internal set; }

		public Matrix Transform { get; set; }
	}

	public sealed class ModelBoneCollection : ReadOnlyCollection<ModelBone>
	{
		internal ModelBoneCollection(IList<ModelBone> bones)
			: base(bones)
		{
		}
	}

	// The effects of a mesh (BasicEffects for loaded models).
	public sealed class ModelEffectCollection : ReadOnlyCollection<Effect>
	{
		internal ModelEffectCollection(IList<Effect> effects)
			: base(effects)
		{
		}
	}

	// One mesh; Draw does nothing.
	public sealed class ModelMesh
	{
		internal ModelMesh(string name, ModelBone parentBone, IList<Effect> effects)
		{
			Name = name;
			ParentBone = parentBone;
			Effects = new ModelEffectCollection(effects);
		}

		public string Name { get; private set; }

		public ModelBone ParentBone { get; private set; }

		public ModelEffectCollection Effects { get; private set; }

		public void Draw()
		{
		}
	}

	public sealed class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
	{
		internal ModelMeshCollection(IList<ModelMesh> meshes)
			: base(meshes)
		{
		}
	}

	public sealed class Model
	{
		// Blank placeholder for ContentManager: no meshes, one bone "Root" with the identity transform.
		internal Model()
		{
			ModelBone root = new ModelBone("Root", 0, null, Matrix.Identity);
			Bones = new ModelBoneCollection(new List<ModelBone> { root });
			Root = root;
			Meshes = new ModelMeshCollection(new List<ModelMesh>());
		}

		public ModelBone Root { get; private set; }

		public ModelBoneCollection Bones { get; private set; }

		public ModelMeshCollection Meshes { get; private set; }

		// Each bone's transform times its parents', root last.
		public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
		{
			if (destinationBoneTransforms == null)
				throw new ArgumentNullException("destinationBoneTransforms");
			if (destinationBoneTransforms.Length < Bones.Count)
				throw new ArgumentOutOfRangeException("destinationBoneTransforms");
			for (int i = 0; i < Bones.Count; i++)
			{
				ModelBone bone = Bones[i];
				Matrix absolute = bone.Transform;
				for (ModelBone parent = bone.Parent; parent != null; parent = parent.Parent)
					absolute = absolute * parent.Transform;
				destinationBoneTransforms[i] = absolute;
			}
		}
	}
}
