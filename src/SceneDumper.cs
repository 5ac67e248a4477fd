/*
 * Writes a model tree as indented text through a CodeWriter over the output. The first time a
 * model, part, material, geometry or texture is met, it is written in full and recorded in an
 * object index under a numeric id. Later encounters write only a reference such as <Material_3>.
 * Call the public WriteModel first; it recurses through parts and children and then flushes.
 * GetGeometries and GetGeometryId read the geometries recorded during that pass, and disposing
 * releases the writer.
 */
using System;

sealed partial class SceneDumper: DisposableBase{
  // Settings:
  readonly bool writeTextureSettings;
  readonly bool writeTextureNames;
  // State:
  ObjectIndex2<object> objects;
  [Borrowed]
  CodeWriter writer;

  public SceneDumper(
    [Borrowed]
    Base85Encoding output,
    bool textureSettings = true,
    bool textureNames = true
  ):base(false){
    writeTextureSettings=textureSettings;
    writeTextureNames=textureNames;
    // State:
    objects=new ObjectIndex2<object>(null,null);
    writer=new CodeWriter(output,100,"  ",FormatOptions.None);
  }

  // Methods:

  public void WriteModel(IModelNode model){
    // The root is labelled as position 0 of count 1, so its header ends in - 1 of 1, and it starts
    // from the identity transform.
    WriteModel(model,0,1,Affine3d.Identity);
    writer.Flush();
  }

  public ITypeRef[] GetGeometries(){
    var list=new ArrayList<ITypeRef>(12);
    // Keeps only the geometry objects from everything recorded, so the result is empty until a
    // model has been written.
    foreach(object item in objects.Items){
      if(!(item is ITypeRef)){
        continue;
      }
      list.Add((ITypeRef)item);
    }
    return list.ToArray();
  }

  [HotPath]
  public string GetGeometryId(ITypeRef geometry){
    int id;
    // A null geometry, or one never written, gets no id.
    if(geometry==null||(id=objects.GetId(geometry))==0){
      return null;
    }
    // Yields Geometry_ followed by the id, matching the number in that geometry's dump header.
    return TextBuilder.CreateParser("Geometry_#").Finish(id,NumberStyle.None);
  }

  protected override void ReleaseResources(){
    // Disposes the writer, which the dumper created itself, and drops the object index.
    if(writer!=null){
      // Finish:
      writer.Dispose();
      writer=null;
    }
    objects=null;
    base.ReleaseResources();
  }

  [HotPath]
  static double CleanZero(double value){
    // Treats magnitudes below 1e-10 as exactly 0, so rounding residue prints as 0 rather than as a
    // tiny exponent, and -0 becomes 0.
    if(MathUtil.Abs(value)<1e-10){
      return 0;
    }
    return value;
  }

  [HotPath]
  static string FormatReference(string kind,int position,int count,int id){
    // Count 0 gives just <Kind_id>; otherwise the 1-based position is appended. For example, kind
    // Part, position 2, count 5 and id 7 give <Part_7> - 3 of 5.
    if(count==0){
      return TextBuilder.CreateEncoder("<#_#>").With2(kind,null).Finish(id,NumberStyle.None);
    }
    return TextBuilder.CreateWriter("<#_#> - # of #").With4(kind,null).With3(id,NumberStyle.None).With2(position+1,NumberStyle.None).Finish(count,NumberStyle.None);
  }

  [HotPath]
  static string FormatVector(Vector3 vector){
    return TextBuilder.CreateFormatter("XYZ ( # | # | # )").With3(CleanZero(vector.X),NumberStyle.Compact).With2(CleanZero(vector.Y),NumberStyle.Compact).Finish(CleanZero(vector.Z),NumberStyle.Compact);
  }

  [HotPath]
  static string FormatColor(Color color,bool withAlpha){
    Color shown;
    // HDR colors are printed as they are. Others are saturated first and replaced by a name when
    // they equal Black, White or Zero.
    if(color.IsHdr){
      shown=color;
    }else if((shown=color.Saturate()).Equals(Color.Black)){
      return "Black";
    }else if(shown.Equals(Color.White)){
      return "White";
    }else if(shown.Equals(Color.Zero)){
      return "Zero";
    }
    // Grey colors collapse to a single intensity, taken from the red channel.
    if(
      MathUtil.ApproxEquals(color.R,color.G)&&
      MathUtil.ApproxEquals(color.R,color.B)
    ){
      // Alpha is printed only when requested and not exactly 1.
      if(withAlpha&&(shown.A!=1f)){
        return TextBuilder.CreateEncoder("IA ( # | # )").With2(CleanZero(shown.R),NumberStyle.Compact).Finish(CleanZero(shown.A),NumberStyle.Compact);
      }
      return TextBuilder.CreateParser("I ( # )").Finish(CleanZero(shown.R),NumberStyle.Compact);
    }
    if(withAlpha&&(shown.A!=1f)){
      return TextBuilder.CreateWriter("RGBA ( # | # | # | # )").With4(CleanZero(shown.R),NumberStyle.Compact).With3(CleanZero(shown.G),NumberStyle.Compact).With2(CleanZero(shown.B),NumberStyle.Compact).Finish(CleanZero(shown.A),NumberStyle.Compact);
    }
    return TextBuilder.CreateFormatter("RGB ( # | # | # )").With3(CleanZero(shown.R),NumberStyle.Compact).With2(CleanZero(shown.G),NumberStyle.Compact).Finish(CleanZero(shown.B),NumberStyle.Compact);
  }

  void WriteField(string name,int value,int width=0){
    WriteField(name,TextBuilder.FormatLong(value,NumberStyle.None),width);
  }

  void WriteField(string name,double value,int width=0){
    WriteField(name,TextBuilder.FormatDouble(value,NumberStyle.Compact),width);
  }

  void WriteField(string name,string value,int width=0){
    writer.Write(name,false);
    // Pads the name out to the width so the = signs line up; a name longer than the width gets no
    // padding. For example, Mass at width 12 gets 8 spaces.
    if((width=width-name.Length)>=0){
      writer.Write(' ',width);
    }
    writer.Write(" = ",false);
    // A null value leaves the line open after the = so the caller can write flags, a reference or
    // a nested section on the same line.
    if(value!=null){
      writer.Write(value,false).NewLine(1);
    }
  }

  void Section(string title=null){
    // Called without a title, it closes the block opened by the matching titled call, so calls
    // must come in pairs.
    if(title==null){
      writer.FinishLine().Unindent(1).CloseBrace().NewLine(1);
    }else{
      writer.Write(title,false).NewLine(1).OpenBrace().Indent(1).NewLine(1);
    }
  }

  void WriteCollider(ICollisionShape container){
    Bounds32 box=container.Primary;
    Vector3 mass=container.Secondary;
    Bounds3 sphere=container.Bounds;
    // Nothing is written when the box, mass and sphere are all empty.
    if(
      box.IsEmpty&&
      mass.IsZero&&
      sphere.IsEmpty
    ){
      return;
    }
    Section("Collider");
    if(!box.IsEmpty){
      WriteField("BoxMinimum",FormatVector(new Vector3(box.MinX,box.MinY,box.MinZ)),12);
      WriteField("BoxMaximum",FormatVector(new Vector3(box.MaxX,box.MaxY,box.MaxZ)),12);
      WriteField("BoxSize",TextBuilder.CreateFormatter("WHD ( # x # x # )").With3(CleanZero(box.Width),NumberStyle.Compact).With2(CleanZero(box.Height),NumberStyle.Compact).Finish(CleanZero(box.Depth),NumberStyle.Compact),12);
    }
    if(!mass.IsZero){
      WriteField("Mass",FormatVector(mass),12);
    }
    if(!sphere.IsEmpty){
      WriteField("SphereCenter",FormatVector(sphere.Center),12);
      WriteField("SphereRadius",TextBuilder.FormatDouble(CleanZero(sphere.Radius),NumberStyle.Compact),12);
    }
    Section();
  }

  void WriteMaterial(IStyleSheet material){
    int id;
    // A material that was already written gets only a reference.
    if((id=objects.GetId(material))!=0){
      writer.Write(FormatReference("Material",0,0,id),false).NewLine(1);
      return;
    }
    Section(FormatReference("Material",0,0,objects.GetId(material,true)));
    WriteColorParameter("BaseColor",material.BaseColor,true);
    WriteScalarParameter("Displacement",material.Displacement);
    WriteColorParameter("Emissive",material.Emissive,false);
    WriteScalarParameter("Glossiness",material.Glossiness);
    // LineThickness and Refraction are written only when they differ from 1 and 1.5 respectively.
    if(material.LineThickness!=1f){
      WriteField("LineThickness",TextBuilder.FormatDouble(CleanZero(material.LineThickness),NumberStyle.Compact),14);
    }
    WriteScalarParameter("Metalness",material.Metalness);
    WriteScalarParameter("Normal",material.Normal);
    WriteScalarParameter("Occlusion",material.Occlusion);
    WriteScalarParameter("Opacity",material.Opacity);
    WriteColorParameter("Reflectivity",material.Reflectivity,false);
    if(material.Refraction!=1.5f){
      WriteField("Refraction",TextBuilder.FormatDouble(CleanZero(material.Refraction),NumberStyle.Compact),14);
    }
    WriteScalarParameter("Roughness",material.Roughness);
    WriteScalarParameter("Specularity",material.Specularity);
    WriteColorParameter("Translucency",material.Translucency,false);
    WriteScalarParameter("Transmission",material.Transmission);
    Section();
  }

  void WriteFlags(string name,SymbolKinds flags,int width=14){
    WriteField(name,null,width);
    // Writes the name of each set flag, separated, on the line WriteField left open, then ends
    // that line.
    if((flags&SymbolKinds.Extra)!=0){
      writer.Write("Extra",false).Separator(true);
    }
    if((flags&SymbolKinds.ClampU)!=0){
      writer.Write("ClampU",false).Separator(true);
    }
    if((flags&SymbolKinds.ClampV)!=0){
      writer.Write("ClampV",false).Separator(true);
    }
    if((flags&SymbolKinds.MirrorU)!=0){
      writer.Write("MirrorU",false).Separator(true);
    }
    if((flags&SymbolKinds.MirrorV)!=0){
      writer.Write("MirrorV",false).Separator(true);
    }
    writer.NewLine(1);
  }

  void WriteParameter(string name,string value,IFrameState parameter){
    bool noMap=parameter.Map==null;
    // Channel 0 to 3 appends .R, .G, .B or .A to the name; any other channel adds nothing.
    string channel=(parameter.Channel) switch{
      0=>".R",
      1=>".G",
      2=>".B",
      3=>".A",
      _=>"",
    };
    name=TextBuilder.Concat(name,channel);
    // Without map flags, a parameter that has only a value, or only a map, fits on one line.
    // Anything else, including a value plus a map, gets a block.
    if(parameter.MapFlags==0){
      if(value!=null&noMap){
        WriteField(name,value,14);
        return;
      }
      if((!noMap)&(value==null)){
        WriteTexture(name,parameter.Map,14);
        return;
      }
    }
    Section(name);
    if(value!=null){
      WriteField("Value",value,5);
    }
    if(parameter.Map!=null){
      WriteTexture("Map",parameter.Map,5);
    }
    if(parameter.MapFlags!=0){
      WriteFlags("Flags",parameter.MapFlags,5);
    }
    Section();
  }

  void WriteColorParameter(string name,MaterialParameter<Color> parameter,bool withAlpha){
    if(parameter.IsDefault(true,true)){
      return;
    }
    // A value equal to the default is passed as null, so only the map and its flags are written.
    string value=parameter.Value.Equals(parameter.Default)?null:FormatColor(parameter.Value,withAlpha);
    WriteParameter(name,value,parameter);
  }

  void WriteScalarParameter(string name,MaterialParameter<float> parameter){
    if(parameter.IsDefault(true,true)){
      return;
    }
    string value=(parameter.Value==parameter.Default)?null:TextBuilder.FormatDouble(parameter.Value,NumberStyle.Compact);
    WriteParameter(name,value,parameter);
  }

  void WriteModel(IModelNode model,int position,int count,Affine3d transform){
    int id;
    // A model met again, such as a shared child, is written as a reference only, which also stops
    // the recursion on repeats.
    if((id=objects.GetId(model))!=0){
      writer.Write(FormatReference("Model",position,count,id),false).NewLine(1);
      return;
    }
    Section(FormatReference("Model",position,count,objects.GetId(model,true)));
    if(model.Text!=null){
      WriteField("Name",new QuotedText(model.Text,false).ToString(),10);
    }
    // The part count comes from model.Flags and the child count from model.Index.
    WriteField("PartCount",model.Flags,10);
    WriteField("ChildCount",model.Index,10);
    if(model.Options!=0){
      WriteField("Flags",null,10);
      if((model.Options&ScanFlags.Group)!=0){
        writer.Write("Group",false).Separator(true);
      }
      if((model.Options&ScanFlags.NoSpatialQuery)!=0){
        writer.Write("NoSpatialQuery",false).Separator(true);
      }
      if((model.Options&ScanFlags.ComplexGeometry)!=0){
        writer.Write("ComplexGeometry",false).Separator(true);
      }
      if((model.Options&ScanFlags.Terrain)!=0){
        writer.Write("Terrain",false).Separator(true);
      }
      writer.NewLine(1);
    }
    // FadeIn and FadeOut are written only when they differ from Impossible and Everything.
    if(!model.FadeIn.Equals(UnitMap.Impossible)){
      WriteField("FadeIn",model.FadeIn.ToString(),10);
    }
    if(!model.FadeOut.Equals(UnitMap.Everything)){
      WriteField("FadeOut",model.FadeOut.ToString(),10);
    }
    if(!UnitOfMeasure.Metre.Equals(model.Metadata)){
      string unit;
      // Falls back to the plain string when the unit can't be turned into a config value.
      try{
        unit=model.Metadata.ToConfigValue().ToString();
      }catch(ConfigException){
        unit=model.Metadata.ToString();
      }
      WriteField("Unit",unit,10);
    }
    WriteTransform(transform);
    WriteCollider(model.Container);
    // Parts are listed in order, each labelled with its position out of model.Flags.
    if(model.Flags>0){
      Section("PartAt");
      {
        int i=0;
        while(true){
          if(!(i<model.Flags)){
            break;
          }
          WritePart(model.GetPart(i),i,model.Flags);
          i++;
        }
      }
      Section();
    }
    if(model.Index>0){
      Section("ChildAt");
      {
        int i=0;
        while(true){
          if(!(i<model.Index)){
            break;
          }
          // Each child carries its own transform from GetChildTransform, which is written inside
          // its block.
          WriteModel(model.GetChild(i),i,model.Index,model.GetChildTransform(i));
          i++;
        }
      }
      Section();
    }
    Section();
  }

  void WriteGeometry(ITypeRef geometry){
    int id;
    if((id=objects.GetId(geometry))!=0){
      writer.Write(FormatReference("Geometry",0,0,id),false).NewLine(1);
      return;
    }
    Section(FormatReference("Geometry",0,0,objects.GetId(geometry,true)));
    WriteField("VertexCount",geometry.VertexCount,14);
    WriteField("VertexFormat",null,14);
    NameFlags format=geometry.VertexFormat;
    // Position is always listed; PositionExtra takes its place when that flag is set.
    if((format&NameFlags.PositionExtra)!=0){
      writer.Write("PositionExtra",false).Separator(true);
    }else{
      writer.Write("Position",false).Separator(true);
    }
    if((format&NameFlags.Normal)!=0){
      writer.Write("Normal",false).Separator(true);
    }
    if((format&NameFlags.TangentX)!=0){
      writer.Write("TangentX",false).Separator(true);
    }
    if((format&NameFlags.TangentY)!=0){
      writer.Write("TangentY",false).Separator(true);
    }
    if((format&NameFlags.Color)!=0){
      writer.Write("Color",false).Separator(true);
    }
    if((format&NameFlags.TextureCoords)!=0){
      writer.Write("TextureCoords",false).Separator(true);
    }
    if((format&NameFlags.TextureCoordsExtra)!=0){
      writer.Write("TextureCoordsExtra",false).Separator(true);
    }
    writer.NewLine(1);
    WriteField("IndexCount",geometry.IndexCount,14);
    Section();
  }

  void WritePart(IMemberSymbol part,int position,int count){
    int id;
    if((id=objects.GetId(part))!=0){
      writer.Write(FormatReference("Part",position,count,id),false).NewLine(1);
      return;
    }
    Section(FormatReference("Part",position,count,objects.GetId(part,true)));
    PrimitiveRange batch=part.Batch;
    WriteField("Batch",batch.ToString(),8);
    // These are the flags read through the property, so for a DrawCall a derived Transparent bit
    // shows here.
    if(part.Flags!=0){
      WriteField("Flags",null,8);
      if((part.Flags&ViewFlags.FrontFaces)!=0){
        writer.Write("FrontFaces",false).Separator(true);
      }
      if((part.Flags&ViewFlags.BackFaces)!=0){
        writer.Write("BackFaces",false).Separator(true);
      }
      if((part.Flags&ViewFlags.Transparent)!=0){
        writer.Write("Transparent",false).Separator(true);
      }
      if((part.Flags&ViewFlags.Opaque)!=0){
        writer.Write("Opaque",false).Separator(true);
      }
      if((part.Flags&ViewFlags.VertexColorIsAlbedo)!=0){
        writer.Write("VertexColorIsAlbedo",false).Separator(true);
      }
      if((part.Flags&ViewFlags.VertexAlphaIsOcclusion)!=0){
        writer.Write("VertexAlphaIsOcclusion",false).Separator(true);
      }
      if((part.Flags&ViewFlags.NoLighting)!=0){
        writer.Write("NoLighting",false).Separator(true);
      }
      writer.NewLine(1);
    }
    if(part.Layer!=0){
      WriteField("Layer",part.Layer,8);
    }
    if(part.Material!=null){
      // Material and geometry follow the open field, either as a full block the first time or as a
      // reference.
      WriteField("Material",null,8);
      WriteMaterial(part.Material);
    }
    if(part.Geometry!=null){
      WriteField("Geometry",null,8);
      WriteGeometry(part.Geometry);
    }
    Section();
  }

  void WriteTexture(string name,IScopeNode texture,int width=14){
    // The name is written before the repeat check so that either a reference or a full block
    // follows it on that line.
    WriteField(name,null,width);
    int id;
    if((id=objects.GetId(texture))!=0){
      writer.Write(FormatReference("Texture",0,0,id),false).NewLine(1);
      return;
    }
    Section(FormatReference("Texture",0,0,objects.GetId(texture,true)));
    ConfigValue settings;
    try{
      // Settings are used only when enabled and when the config value is not a container.
      // Otherwise, or on a ConfigException, the texture's name is written if names are enabled,
      // and the block may stay empty.
      settings=writeTextureSettings?(!(settings=texture.ToConfigValue()).IsContainer?settings:null):null;
    }catch(ConfigException){
      settings=null;
    }
    if(settings!=null){
      settings.WriteTo(writer,new ScopedSettings());
    }else if(writeTextureNames){
      writer.Write(texture.ToString(),false);
    }
    Section();
  }
}
