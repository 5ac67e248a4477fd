/// <summary>The material parameters under the names the model writers use.</summary>
internal partial interface IStyleSheet
{
    MaterialParameter<float> Metallic => Metalness;

    /// <summary>The specular (reflectance) color.</summary>
    MaterialParameter<Color> SpecularColor => Reflectivity;

    /// <summary>The sheen color.</summary>
    MaterialParameter<Color> SheenColor => Translucency;

    /// <summary>Strength of the normal map.</summary>
    float NormalScale => LineThickness;

    /// <summary>Index of refraction.</summary>
    float Ior => Refraction;

    MaterialParameter<float> Clearcoat => Glossiness;

    MaterialParameter<float> ClearcoatNormal => Specularity;

    MaterialParameter<float> Thickness => Displacement;

    MaterialParameter<float> Anisotropy => Opacity;
}
