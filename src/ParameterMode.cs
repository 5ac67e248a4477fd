// The name the by-ref rules give the parameter passing kind (ByValue, Ref, Out).
global using ParameterMode = lg;
