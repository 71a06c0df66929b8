/*
 * Wraps one Box2D body and the fixtures built for it from vertex arrays or from vector and circle
 * models. Each Init overload first creates the body in the engine's shared physics world, inactive
 * and pointing back at this object through userData, then adds fixtures. Activate and Deactivate
 * switch the body on and off, and BodyDisabled fires on the way off. Bulk setters walk the body's
 * fixture list to change friction, restitution, filter group or density. The contact callbacks
 * keep a running count of current contacts.
 */
namespace XNAGameEngine
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Storage;
    using XmlDB;
    using Box2D.XNA;

    public class PolygonBody : I2DPositionable
    {
        #region PolygonBody Fields and Properties

        /// <summary>
        /// Holds the fixtures created by AddShape, AddEdge and InitModel(CircleModel); the bulk
        /// setters walk the body's own fixture list instead.
        /// </summary>
        private List<Fixture> physicsFixtures = new List<Fixture>();

        protected Body physicsBody;

        protected bool isActive;

        /// <summary>
        /// Raised by Deactivate while the body is still active, before it is switched off.
        /// </summary>
        public event DisabledHandler BodyDisabled;


        /// <summary>
        /// Set together with minCollisionVelocity by SetCollisionSound.
        /// </summary>
        private string collisionSound;

        protected bool suppressCollisionSound;

        private DateTime lastSoundPlay = DateTime.MinValue;

        private float minCollisionVelocity;

        public Body PhysicsBody
        {
            get { return this.physicsBody; }
        }

        protected List<Fixture> PhysicsFixtures
        {
            get { return this.physicsFixtures; }
        }

        /// <summary>
        /// Position and rotation read and write the physics body directly, so they throw until an
        /// Init has created it.
        /// </summary>
        public Vector2 Position
        {
            get { return this.physicsBody.Position; }
            set { this.physicsBody.Position = value;}
        }

        public float Rotation
        {
            get { return this.physicsBody.Rotation; }
            set { this.physicsBody.Rotation = value; }
        }

        public bool IsActive
        {
            get { return this.isActive;}
        }


        /// <summary>
        /// Raised in BeginContact and lowered in EndContact, so it tracks how many contacts are
        /// open; Deactivate resets it to 0.
        /// </summary>
        private int collisionCount;

        public int CollisionCount
        {
            get { return this.collisionCount;}
            set{ this.collisionCount=value;}
        }

        #endregion PolygonBody Fields and Properties

        #region PolygonBody Constructors
        public PolygonBody()
        {

        }

        public PolygonBody(Vector2[] vertices, bool isCollisionEnabled, bool isStatic)
        {
            Init(vertices, isCollisionEnabled, isStatic);
        }

        public PolygonBody(CompositeModel model, bool isStatic)
        {
            Init(model, isStatic);
        }

        public PolygonBody(SceneModel model, bool isStatic)
        {
            Init(model, isStatic);
        }

        #endregion PolygonBody Constructors

        public void Init(Vector2[] vertices, bool isCollisionEnabled, bool isStatic)
        {
            // The body is created even when collision is off, which leaves a body with no
            // fixtures.
            InitBody(isStatic);

            if (isCollisionEnabled)
                AddShape(vertices, false);
        }

        public void Init(CompositeModel model, bool isStatic)
        {
            InitBody(isStatic);

            foreach (SceneModel m in model.Components)
            {
                InitModel(m);
            }
        }

        public void Init(SceneModel model, bool isStatic)
        {
            InitBody(isStatic);
            
            InitModel(model);
        }

        /// <summary>
        /// Dispatches on runtime type; a model that is neither a VectorModel nor a CircleModel gets
        /// no fixture.
        /// </summary>
        private void InitModel(SceneModel model)
        {
            if (model is VectorModel)
                InitModel((VectorModel)model);
            else if (model is CircleModel)
                InitModel((CircleModel)model);
        }

        public void InitModel(VectorModel model)
        {
            if (model.RenderParameters.IsCollisionEnabled)
            {
                // A separate physics outline wins; the render vertices are used only when the
                // model returns null for it.
                Vector2[] physicsVertices = model.GetPhysicsVertexArray();

                if (physicsVertices == null)
                    AddShape(model.GetVertexArray(), model.RenderParameters.IsSensor);
                else
                    AddShape(physicsVertices, model.RenderParameters.IsSensor);
            }
        }

        public void InitModel(CircleModel model)
        {
            if (model.RenderParameters.IsCollisionEnabled)
            {
                CircleShape circleShape = new CircleShape();

                // The circle is centred on the body origin and given density 1.
                circleShape._radius = model.Radius;

                Fixture fixture = this.physicsBody.CreateFixture(circleShape, 1);
                
                fixture.SetSensor(model.RenderParameters.IsSensor);

                this.physicsFixtures.Add(fixture);
            }
        }

        private void InitBody(bool isStatic)
        {
            BodyDef bodyDef = new BodyDef();

            if (isStatic)
                bodyDef.type = BodyType.Static;
            else
                bodyDef.type = BodyType.Dynamic;

            // The body is created inactive, so it takes no part in simulation until Activate is
            // called.
            bodyDef.active = false;
            // userData lets contact handling map a Box2D body back to this PolygonBody.
            bodyDef.userData = this;

            this.physicsBody = GameEngine.Engine.PhysicsWorld.CreateBody(bodyDef);
        }

        /// <summary>
        /// Adds adds an edge or shape to the collision body
        /// Automatically determines if the body should be a shape or an edge based on the number of vertices
        /// </summary>
        /// <param name="physicsVertices">The set of vertices to link with edges</param>
        /// <param name="isSensor">Whether the shapes only detect contacts without colliding</param>
        public void AddShape(Vector2[] physicsVertices, bool isSensor)
        {

            // More than 8 vertices become a closed chain of edge fixtures: 10 vertices give 9
            // edges plus the closing edge from vertex 9 to vertex 0, 10 fixtures in all. Eight or
            // fewer vertices become one polygon fixture.
            if (physicsVertices.Length>8){
                for (int i = 0; i < physicsVertices.Length - 1; i++)
                {
                    //Add wall to edge
                   AddEdge(physicsVertices[i], physicsVertices[i+1],isSensor);
                }
                //Close the circle
                AddEdge(physicsVertices[physicsVertices.Length - 1], physicsVertices[0], isSensor);
            }
            else
            {
                PolygonShape newShape = new PolygonShape();
                // Box2D's Set expects the vertices to form a convex polygon.
                newShape.Set(physicsVertices, physicsVertices.Length);
                Fixture newFixture = this.physicsBody.CreateFixture(newShape, 1);
                newFixture.SetSensor(isSensor);
                this.physicsFixtures.Add(newFixture);
            }
        }
        /// <summary>
        /// Creates a new Edge shape and appends it to the collision body
        /// </summary>
        /// <param name="pos1">First point of the edge</param>
        /// <param name="pos2">Second point or the edge</param>
        private void AddEdge(Vector2 pos1, Vector2 pos2, bool isSensor)
        {
            PolygonShape shape = new PolygonShape();
            // A two-point PolygonShape with density 1, marked as a sensor like the rest of the
            // outline.
            shape.SetAsEdge(pos1, pos2);
            Fixture fixture = this.physicsBody.CreateFixture(shape, 1);
            fixture.SetSensor(isSensor);
            this.physicsFixtures.Add(fixture);
        }

        public virtual Matrix GetWorldMatrix()
        {
            // Same transform as ObjectPosition2D.GetWorldMatrix, but taken from the live body, so
            // it follows the simulation.
            return Matrix.CreateFromYawPitchRoll(0, 0, this.physicsBody.Rotation) *
                   Matrix.CreateTranslation(new Vector3(this.physicsBody.Position, 0));
        }

        public Shape GetShape(string modelName)
        {
            throw new Exception("GetShape not supported");
        }

        public void SetFrictionCoefficient(float frictionCoefficient)
        {
            // Every fixture on the body gets the same friction value.
            Fixture fixture = this.physicsBody.GetFixtureList();
            while (fixture != null)
            {
                fixture.SetFriction(frictionCoefficient);
                fixture = fixture.GetNext();
            }
        }

        public void SetRestitutionCoefficient(float restitutionCoefficient)
        {
            // Every fixture gets the same restitution value.
            Fixture fixture = this.physicsBody.GetFixtureList();
            while (fixture != null)
            {
                fixture.SetRestitution(restitutionCoefficient);
                fixture = fixture.GetNext();
            }
        }

        public void SetCollisionGroup(int collisionGroup)
        {
            Fixture fixture = this.physicsBody.GetFixtureList();
            while (fixture != null)
            {
                Filter filter;
                // The filter is read, changed and written back, so category and mask bits are
                // kept.
                fixture.GetFilterData(out filter);
                // Negated so a positive group becomes a negative Box2D group index, and fixtures
                // sharing a negative index never collide with each other; group 3 gives -3. The
                // short cast wraps values outside its range.
                filter.groupIndex = (short)-collisionGroup;
                fixture.SetFilterData(ref filter);
                fixture = fixture.GetNext();
            }
        }

        public void SetDensity(float density)
        {
            Fixture fixture = this.physicsBody.GetFixtureList();
            while (fixture != null)
            {
                fixture.SetDensity(density);
                fixture = fixture.GetNext();
            }
            // Changing fixture density does not update the body's mass, so the mass is recomputed
            // from all fixtures here.
            this.physicsBody.ResetMassData();
        }

        public void SetCollisionSound(string soundName)
        {
            // A default minimum collision velocity of 1.5.
            SetCollisionSound(soundName, 1.5f);
        }

        public void SetCollisionSound(string soundName, float minCollisionVelocity)
        {
            this.minCollisionVelocity = minCollisionVelocity;
            this.collisionSound = soundName;
        }

        public virtual void HandleCollision(Contact contact, PolygonBody otherBody, ref ContactImpulse impulse)
        {
        }

        public virtual void BeginContact(Contact contact, PolygonBody otherBody)
        {
            // Paired with EndContact below; overrides that skip the base call break the count.
            this.collisionCount++;
        }

        public virtual void EndContact(Contact contact, PolygonBody otherBody)
        {
            this.collisionCount--;
        }

        public virtual void Activate()
        {
            // Guarded, so repeated calls do nothing. The first call zeroes both velocities so a
            // reused body starts at rest.
            if (!this.isActive)
            {
                this.isActive = true;
                this.physicsBody.SetActive(true);
                this.physicsBody.SetLinearVelocity(Vector2.Zero);
                this.physicsBody.SetAngularVelocity(0);
            }
        }

        public virtual void Deactivate()
        {
            if (this.isActive)
            {
                if (this.BodyDisabled != null)
                    this.BodyDisabled(this, new EventArgs());

                this.isActive = false;
                this.physicsBody.SetActive(false);
                // The count starts again from 0 for the next activation.
                this.collisionCount = 0;
            }
        }

        public virtual void Update(float msElapsed) { }
    }
}
