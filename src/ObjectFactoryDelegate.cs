internal delegate T ObjectFactoryDelegate<T>();
