/*
 * Groups SceneModel components under one object that has an ID and a name, and the whole list can
 * be replaced through Components.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;
using XmlDB;

namespace XNAGameEngine
{
    public class CompositeModel : IDNameObject
    {
        private List<SceneModel> components = new List<SceneModel>();
        public List<SceneModel> Components
        {
            get { return components; }
            set { components = value; }
        }
        private Vector2 centroid = Vector2.Zero;

        /// <summary>
        /// Runs once before the type is first used, so DoNameLookup is set on the CompositeModel
        /// lookup before any instance exists.
        /// </summary>
        static CompositeModel()
        {
            IDLookup<CompositeModel>.Lookup.DoNameLookup = true;            
        }

        public CompositeModel()
        {
        }
    }
}
