internal delegate T FactoryMethod<T>();
