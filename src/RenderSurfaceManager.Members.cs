using System;
using System.Collections.Generic;

internal partial class RenderSurfaceManager
{
    /// <summary>
    /// One model submitted with the state that was set when Submit was called.
    /// </summary>
    internal struct Submission
    {
        public IModelNode Model;
        public bool DoubleSided;
        public Affine3d Transform;
        public CheckFlags CheckFlags;
        public long Color;
        public ModelAttributes Attributes;
        public ICursor Cursor;
        public Range Limits;
        public UnitOfMeasure Units;
    }

    private readonly List<Submission> submissions = new List<Submission>();
    private IModelNode model;
    private bool doubleSided;
    private Affine3d transform;

    public ICursor Cursor { get; set; }

    public CameraSettings CameraSettings { get; set; }

    public CameraState CameraState { get; } = new CameraState();

    public LightingState Lighting { get; } = new LightingState();

    public AtmosphereInfo Atmosphere { get; set; }

    public Range Limits { get; set; }

    /// <summary>The unit the submitted models are measured in.</summary>
    public UnitOfMeasure Units { get; set; }

    public CheckFlags CheckFlags { get; set; }

    public long Color { get; set; }

    public ModelAttributes Attributes { get; set; }

    public int SubmissionCount
    {
        get { return this.submissions.Count; }
    }

    public void SetTransform(Affine3d transform)
    {
        this.transform = transform;
    }

    public void SetModel(IModelNode model, bool doubleSided)
    {
        this.model = model;
        this.doubleSided = doubleSided;
    }

    /// <summary>
    /// Queues the current model with the current state; nothing without a model.
    /// </summary>
    public void Submit()
    {
        if(this.model == null)
        {
            return;
        }

        this.submissions.Add(new Submission
        {
            Model = this.model,
            DoubleSided = this.doubleSided,
            Transform = this.transform,
            CheckFlags = this.CheckFlags,
            Color = this.Color,
            Attributes = this.Attributes,
            Cursor = this.Cursor,
            Limits = this.Limits,
            Units = this.Units,
        });
    }

    /// <summary>
    /// Clears the per-model state, keeping what was queued.
    /// </summary>
    public void ResetState()
    {
        this.model = null;
        this.doubleSided = false;
        this.CheckFlags = CheckFlags.None;
        this.Color = -1L;
        this.Attributes = null;
        this.Limits = Range.All;
    }

    /// <summary>
    /// Drops every queued model and the per-model state, for a new frame.
    /// </summary>
    public void Reset()
    {
        this.submissions.Clear();
        this.ResetState();
    }
}
