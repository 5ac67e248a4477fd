internal static partial class ExpressionHelper{
   /// <summary>
   /// Returns an error-kind exception without throwing it. Its text has ruleName in place of '#',
   /// and it carries the given context.
   /// </summary>
   public static ParseException RequireRule(string context, string ruleName)
   {
      return ConfigMessageFactory.Create(
            TextBuilder.CreateParser("Unknown rule: '#'!").Format(ruleName, null),
            ConfigMessageKind.Error
            ).WithContext(context);
   }
   public static ParseException RequireNewRule(string context, string ruleName)
   {
      return ConfigMessageFactory.Create(
            TextBuilder.CreateParser("A rule named '#' already exists!").Format(ruleName, null),
            ConfigMessageKind.Error
            ).WithContext(context);
   }

   public static bool IsNullOrEmpty(ConfigNode node) => node == null || node.IsValid();

   /// <summary>
   /// Uses &amp; rather than &amp;&amp; so that IsValid runs on every non-null node; x defaults to
   /// null, so a two-argument call checks only a and b.
   /// </summary>
   public static bool AreAllNullOrEmpty(ConfigNode a, ConfigNode b, ConfigNode x = null)
      => IsNullOrEmpty(a) & IsNullOrEmpty(b) & IsNullOrEmpty(x);
}
