/// <summary>
/// Caches the result of the ComputeValidity hook in state: 0 means unchecked or last found invalid
/// (so the check reruns), -1 means a check is running, and 1 means valid. IsValid returns true on
/// re-entry during a check, and OnValidated runs once, after the first success.
/// </summary>
internal abstract class DeferredRule:ConfigNode, IDescribable, ExpressionNode{
   private Point scope;
   private int state;

   public bool IsActive => state > 0;
   public Point Location => scope;

   public override bool IsValid()
   {
      if(state < 0)
         return true;
      if(state == 0)
      {
         state = -1;
         bool valid = ComputeValidity();
         state = valid ? 1 : 0;
         if(valid)
            OnValidated();
      }
      return state > 0;
   }

   public void SetScope(Point scope)
   {
      this.scope = scope;
   }

   [Hook]
   public virtual void Process(ErrorCollector errors)
   {
   }

   protected DeferredRule()
   {
      scope = Point.None;
   }

   [Hook]
   protected virtual bool ComputeValidity() => true;

   [Hook]
   protected virtual void OnValidated()
   {
   }
}
