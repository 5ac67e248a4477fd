using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Represents the Windows Extensions to OpenGL (WGL).
/// </summary>
[ApiId("FD3467BA-987D-4AC4-824A-C8A344581D8B")]
internal sealed class WglExtensionsLoader : GraphicsApiLibrary
{
    #region Delegates

    [SuppressUnmanagedCodeSecurity]
    private delegate nint AllocateMemoryNvDelegate(int p0, float p1, float p2, float p3);
    [SuppressUnmanagedCodeSecurity]
    private delegate bool BindDisplayColorTableExtDelegate(short p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int BindSwapBarrierNvDelegate(int p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int BindTexImageArbDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int BindVideoCaptureDeviceNvDelegate(int p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int BindVideoDeviceNvDelegate(nint p0, int p1, nint p2, [ArrayParam] int[] p3);
    [SuppressUnmanagedCodeSecurity]
    private delegate int BindVideoImageNvDelegate(nint p0, nint p1, int p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate void BlitContextFramebufferAmdDelegate(nint p0, int p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8, int p9, int p10);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ChoosePixelFormatArbDelegate(nint p0, [ArrayParam] int[] p1, [ArrayParam] float[] p2, int p3, [ArrayParam] int[] p4, [ArrayParam] int[] p5);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ChoosePixelFormatExtDelegate(nint p0, [ArrayParam] int[] p1, [ArrayParam] float[] p2, int p3, [ArrayParam] int[] p4, [ArrayParam] int[] p5);
    [SuppressUnmanagedCodeSecurity]
    private delegate int CopyContextDelegate(nint p0, nint p1, int p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int CopyImageSubDataNvDelegate(nint p0, int p1, int p2, int p3, int p4, int p5, int p6, nint p7, int p8, int p9, int p10, int p11, int p12, int p13, int p14, int p15, int p16);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateAffinityDcNvDelegate([ArrayParam] nint[] p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateAssociatedContextAmdDelegate(int p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateAssociatedContextAttribsAmdDelegate(int p0, nint p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateBufferRegionArbDelegate(nint p0, int p1, int p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateContextDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateContextAttribsArbDelegate(nint p0, nint p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate bool CreateDisplayColorTableExtDelegate(short p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreateLayerContextDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreatePbufferArbDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint CreatePbufferExtDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DelayBeforeSwapNvDelegate(nint p0, float p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DeleteAssociatedContextAmdDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate void DeleteBufferRegionArbDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DeleteContextDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DeleteDcNvDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DescribeLayerPlaneDelegate(nint p0, int p1, int p2, int p3, nint p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate void DestroyDisplayColorTableExtDelegate(short p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DestroyPbufferArbDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DestroyPbufferExtDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DxCloseDeviceNvDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DxLockObjectsNvDelegate(nint p0, int p1, [ArrayParam] nint[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DxObjectAccessNvDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint DxOpenDeviceNvDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint DxRegisterObjectNvDelegate(nint p0, nint p1, int p2, int p3, int p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DxSetResourceShareHandleNvDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DxUnlockObjectsNvDelegate(nint p0, int p1, [ArrayParam] nint[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int DxUnregisterObjectNvDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int EnumerateVideoCaptureDevicesNvDelegate(nint p0, [ArrayParam] nint[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int EnumerateVideoDevicesNvDelegate(nint p0, [ArrayParam] nint[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int EnumGpuDevicesNvDelegate(nint p0, int p1, nint p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int EnumGpusFromAffinityDcNvDelegate(nint p0, int p1, [ArrayParam] nint[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int EnumGpusNvDelegate(int p0, [ArrayParam] nint[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate void FreeMemoryNvDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetContextGpuIdAmdDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetCurrentAssociatedContextAmdDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetCurrentContextDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetCurrentDcDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetCurrentReadDcArbDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetCurrentReadDcExtDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetExtensionsStringArbDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetExtensionsStringExtDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetGpuIdsAmdDelegate(int p0, [ArrayParam] int[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetGpuInfoAmdDelegate(int p0, int p1, int p2, int p3, nint p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetLayerPaletteEntriesDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetPbufferDcArbDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetPbufferDcExtDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetPixelFormatAttribFvArbDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4, [ArrayParam] float[] p5);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetPixelFormatAttribFvExtDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4, [ArrayParam] float[] p5);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetPixelFormatAttribIvArbDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4, [ArrayParam] int[] p5);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetPixelFormatAttribIvExtDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4, [ArrayParam] int[] p5);
    [SuppressUnmanagedCodeSecurity]
    private delegate nint GetProcAddressDelegate(string p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetSwapIntervalExtDelegate();
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetVideoDeviceNvDelegate(nint p0, int p1, [ArrayParam] nint[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int GetVideoInfoNvDelegate(nint p0, [ArrayParam] int[] p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int JoinSwapGroupNvDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate bool LoadDisplayColorTableExtDelegate([ArrayParam] short[] p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int LockVideoCaptureDeviceNvDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int MakeAssociatedContextCurrentAmdDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int MakeContextCurrentArbDelegate(nint p0, nint p1, nint p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int MakeContextCurrentExtDelegate(nint p0, nint p1, nint p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int MakeCurrentDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QueryCurrentContextNvDelegate(int p0, [ArrayParam] int[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QueryFrameCountNvDelegate(nint p0, [ArrayParam] int[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QueryMaxSwapGroupsNvDelegate(nint p0, [ArrayParam] int[] p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QueryPbufferArbDelegate(nint p0, int p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QueryPbufferExtDelegate(nint p0, int p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QuerySwapGroupNvDelegate(nint p0, [ArrayParam] int[] p1, [ArrayParam] int[] p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int QueryVideoCaptureDeviceNvDelegate(nint p0, nint p1, int p2, [ArrayParam] int[] p3);
    [SuppressUnmanagedCodeSecurity]
    private delegate int RealizeLayerPaletteDelegate(nint p0, int p1, int p2);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ReleasePbufferDcArbDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ReleasePbufferDcExtDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ReleaseTexImageArbDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ReleaseVideoCaptureDeviceNvDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ReleaseVideoDeviceNvDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ReleaseVideoImageNvDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ResetFrameCountNvDelegate(nint p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int RestoreBufferRegionArbDelegate(nint p0, int p1, int p2, int p3, int p4, int p5, int p6);
    [SuppressUnmanagedCodeSecurity]
    private delegate int SaveBufferRegionArbDelegate(nint p0, int p1, int p2, int p3, int p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate int SendPbufferToVideoNvDelegate(nint p0, int p1, [ArrayParam] int[] p2, int p3);
    [SuppressUnmanagedCodeSecurity]
    private delegate int SetLayerPaletteEntriesDelegate(nint p0, int p1, int p2, int p3, [ArrayParam] int[] p4);
    [SuppressUnmanagedCodeSecurity]
    private delegate int SetPbufferAttribArbDelegate(nint p0, [ArrayParam] int[] p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int ShareListsDelegate(nint p0, nint p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int SwapIntervalExtDelegate(int p0);
    [SuppressUnmanagedCodeSecurity]
    private delegate int SwapLayerBuffersDelegate(nint p0, int p1);
    [SuppressUnmanagedCodeSecurity]
    private delegate int UseFontBitmapsADelegate(nint p0, int p1, int p2, int p3);
    [SuppressUnmanagedCodeSecurity]
    private delegate int UseFontBitmapsWDelegate(nint p0, int p1, int p2, int p3);
    [SuppressUnmanagedCodeSecurity]
    private delegate int UseFontOutlinesADelegate(nint p0, int p1, int p2, int p3, float p4, float p5, int p6, nint p7);
    [SuppressUnmanagedCodeSecurity]
    private delegate int UseFontOutlinesWDelegate(nint p0, int p1, int p2, int p3, float p4, float p5, int p6, nint p7);
    #endregion

    /// <summary>
    /// Gets a value indicating whether the WGL_AMD_gpu_association extension is supported on the current device.
    /// </summary>
    public bool SupportsAmdGpuAssociation;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_buffer_region extension is supported on the current device.
    /// </summary>
    public bool SupportsArbBufferRegion;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_context_flush_control extension is supported on the current device.
    /// </summary>
    public bool SupportsArbContextFlushControl;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_create_context extension is supported on the current device.
    /// </summary>
    public bool SupportsArbCreateContext;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_create_context_no_error extension is supported on the current device.
    /// </summary>
    public bool SupportsArbCreateContextNoError;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_create_context_profile extension is supported on the current device.
    /// </summary>
    public bool SupportsArbCreateContextProfile;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_create_context_robustness extension is supported on the current device.
    /// </summary>
    public bool SupportsArbCreateContextRobustness;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_extensions_string extension is supported on the current device.
    /// </summary>
    public bool SupportsArbExtensionsString;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_framebuffer_sRGB extension is supported on the current device.
    /// </summary>
    public bool SupportsArbFramebufferSrgb;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_make_current_read extension is supported on the current device.
    /// </summary>
    public bool SupportsArbMakeCurrentRead;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_multisample extension is supported on the current device.
    /// </summary>
    public bool SupportsArbMultisample;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_pbuffer extension is supported on the current device.
    /// </summary>
    public bool SupportsArbPbuffer;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_pixel_format extension is supported on the current device.
    /// </summary>
    public bool SupportsArbPixelFormat;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_pixel_format_float extension is supported on the current device.
    /// </summary>
    public bool SupportsArbPixelFormatFloat;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_render_texture extension is supported on the current device.
    /// </summary>
    public bool SupportsArbRenderTexture;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_robustness_application_isolation extension is supported on the current device.
    /// </summary>
    public bool SupportsArbRobustnessApplicationIsolation;

    /// <summary>
    /// Gets a value indicating whether the WGL_ARB_robustness_share_group_isolation extension is supported on the current device.
    /// </summary>
    public bool SupportsArbRobustnessShareGroupIsolation;

    /// <summary>
    /// Gets a value indicating whether the WGL_ATI_pixel_format_float extension is supported on the current device.
    /// </summary>
    public bool SupportsAtiPixelFormatFloat;

    /// <summary>
    /// Gets a value indicating whether the WGL_ATI_render_texture_rectangle extension is supported on the current device.
    /// </summary>
    public bool SupportsAtiRenderTextureRectangle;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_colorspace extension is supported on the current device.
    /// </summary>
    public bool SupportsExtColorspace;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_create_context_es_profile extension is supported on the current device.
    /// </summary>
    public bool SupportsExtCreateContextEsProfile;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_create_context_es2_profile extension is supported on the current device.
    /// </summary>
    public bool SupportsExtCreateContextEs2Profile;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_depth_float extension is supported on the current device.
    /// </summary>
    public bool SupportsExtDepthFloat;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_display_color_table extension is supported on the current device.
    /// </summary>
    public bool SupportsExtDisplayColorTable;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_extensions_string extension is supported on the current device.
    /// </summary>
    public bool SupportsExtExtensionsString;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_framebuffer_sRGB extension is supported on the current device.
    /// </summary>
    public bool SupportsExtFramebufferSrgb;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_make_current_read extension is supported on the current device.
    /// </summary>
    public bool SupportsExtMakeCurrentRead;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_multisample extension is supported on the current device.
    /// </summary>
    public bool SupportsExtMultisample;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_pbuffer extension is supported on the current device.
    /// </summary>
    public bool SupportsExtPbuffer;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_pixel_format extension is supported on the current device.
    /// </summary>
    public bool SupportsExtPixelFormat;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_pixel_format_packed_float extension is supported on the current device.
    /// </summary>
    public bool SupportsExtPixelFormatPackedFloat;

    /// <summary>
    /// Gets a value indicating whether the WGL_EXT_swap_control extension is supported on the current device.
    /// </summary>
    public bool SupportsExtSwapControl;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_copy_image extension is supported on the current device.
    /// </summary>
    public bool SupportsNvCopyImage;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_delay_before_swap extension is supported on the current device.
    /// </summary>
    public bool SupportsNvDelayBeforeSwap;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_DX_interop extension is supported on the current device.
    /// </summary>
    public bool SupportsNvDxInterop;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_float_buffer extension is supported on the current device.
    /// </summary>
    public bool SupportsNvFloatBuffer;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_gpu_affinity extension is supported on the current device.
    /// </summary>
    public bool SupportsNvGpuAffinity;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_multigpu_context extension is supported on the current device.
    /// </summary>
    public bool SupportsNvMultigpuContext;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_multisample_coverage extension is supported on the current device.
    /// </summary>
    public bool SupportsNvMultisampleCoverage;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_present_video extension is supported on the current device.
    /// </summary>
    public bool SupportsNvPresentVideo;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_render_depth_texture extension is supported on the current device.
    /// </summary>
    public bool SupportsNvRenderDepthTexture;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_render_texture_rectangle extension is supported on the current device.
    /// </summary>
    public bool SupportsNvRenderTextureRectangle;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_swap_group extension is supported on the current device.
    /// </summary>
    public bool SupportsNvSwapGroup;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_vertex_array_range extension is supported on the current device.
    /// </summary>
    public bool SupportsNvVertexArrayRange;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_video_capture extension is supported on the current device.
    /// </summary>
    public bool SupportsNvVideoCapture;

    /// <summary>
    /// Gets a value indicating whether the WGL_NV_video_output extension is supported on the current device.
    /// </summary>
    public bool SupportsNvVideoOutput;

    /// <summary>
    /// Gets a value indicating whether a rendering context was current when the extensions were last queried.
    /// </summary>
    internal bool HasCurrentContext;

    private AllocateMemoryNvDelegate allocateMemoryNv;

    private BindDisplayColorTableExtDelegate bindDisplayColorTableExt;

    private BindSwapBarrierNvDelegate bindSwapBarrierNv;

    private BindTexImageArbDelegate bindTexImageArb;

    private BindVideoCaptureDeviceNvDelegate bindVideoCaptureDeviceNv;

    private BindVideoDeviceNvDelegate bindVideoDeviceNv;

    private BindVideoImageNvDelegate bindVideoImageNv;

    private BlitContextFramebufferAmdDelegate blitContextFramebufferAmd;

    private ChoosePixelFormatArbDelegate choosePixelFormatArb;

    private ChoosePixelFormatExtDelegate choosePixelFormatExt;

    private CopyContextDelegate copyContext;

    private CopyImageSubDataNvDelegate copyImageSubDataNv;

    private CreateAffinityDcNvDelegate createAffinityDcNv;

    private CreateAssociatedContextAmdDelegate createAssociatedContextAmd;

    private CreateAssociatedContextAttribsAmdDelegate createAssociatedContextAttribsAmd;

    private CreateBufferRegionArbDelegate createBufferRegionArb;

    private CreateContextDelegate createContext;

    private CreateContextAttribsArbDelegate createContextAttribsArb;

    private CreateDisplayColorTableExtDelegate createDisplayColorTableExt;

    private CreateLayerContextDelegate createLayerContext;

    private CreatePbufferArbDelegate createPbufferArb;

    private CreatePbufferExtDelegate createPbufferExt;

    private DelayBeforeSwapNvDelegate delayBeforeSwapNv;

    private DeleteAssociatedContextAmdDelegate deleteAssociatedContextAmd;

    private DeleteBufferRegionArbDelegate deleteBufferRegionArb;

    private DeleteContextDelegate deleteContext;

    private DeleteDcNvDelegate deleteDcNv;

    private DescribeLayerPlaneDelegate describeLayerPlane;

    private DestroyDisplayColorTableExtDelegate destroyDisplayColorTableExt;

    private DestroyPbufferArbDelegate destroyPbufferArb;

    private DestroyPbufferExtDelegate destroyPbufferExt;

    private DxCloseDeviceNvDelegate dxCloseDeviceNv;

    private DxLockObjectsNvDelegate dxLockObjectsNv;

    private DxObjectAccessNvDelegate dxObjectAccessNv;

    private DxOpenDeviceNvDelegate dxOpenDeviceNv;

    private DxRegisterObjectNvDelegate dxRegisterObjectNv;

    private DxSetResourceShareHandleNvDelegate dxSetResourceShareHandleNv;

    private DxUnlockObjectsNvDelegate dxUnlockObjectsNv;

    private DxUnregisterObjectNvDelegate dxUnregisterObjectNv;

    private EnumerateVideoCaptureDevicesNvDelegate enumerateVideoCaptureDevicesNv;

    private EnumerateVideoDevicesNvDelegate enumerateVideoDevicesNv;

    private EnumGpuDevicesNvDelegate enumGpuDevicesNv;

    private EnumGpusFromAffinityDcNvDelegate enumGpusFromAffinityDcNv;

    private EnumGpusNvDelegate enumGpusNv;

    private FreeMemoryNvDelegate freeMemoryNv;

    private GetContextGpuIdAmdDelegate getContextGpuIdAmd;

    private GetCurrentAssociatedContextAmdDelegate getCurrentAssociatedContextAmd;

    private GetCurrentContextDelegate getCurrentContext;

    private GetCurrentDcDelegate getCurrentDc;

    private GetCurrentReadDcArbDelegate getCurrentReadDcArb;

    private GetCurrentReadDcExtDelegate getCurrentReadDcExt;

    private GetExtensionsStringArbDelegate getExtensionsStringArb;

    private GetExtensionsStringExtDelegate getExtensionsStringExt;

    private GetGpuIdsAmdDelegate getGpuIdsAmd;

    private GetGpuInfoAmdDelegate getGpuInfoAmd;

    private GetLayerPaletteEntriesDelegate getLayerPaletteEntries;

    private GetPbufferDcArbDelegate getPbufferDcArb;

    private GetPbufferDcExtDelegate getPbufferDcExt;

    private GetPixelFormatAttribFvArbDelegate getPixelFormatAttribFvArb;

    private GetPixelFormatAttribFvExtDelegate getPixelFormatAttribFvExt;

    private GetPixelFormatAttribIvArbDelegate getPixelFormatAttribIvArb;

    private GetPixelFormatAttribIvExtDelegate getPixelFormatAttribIvExt;

    private GetProcAddressDelegate getProcAddress;

    private GetSwapIntervalExtDelegate getSwapIntervalExt;

    private GetVideoDeviceNvDelegate getVideoDeviceNv;

    private GetVideoInfoNvDelegate getVideoInfoNv;

    private JoinSwapGroupNvDelegate joinSwapGroupNv;

    private LoadDisplayColorTableExtDelegate loadDisplayColorTableExt;

    private LockVideoCaptureDeviceNvDelegate lockVideoCaptureDeviceNv;

    private MakeAssociatedContextCurrentAmdDelegate makeAssociatedContextCurrentAmd;

    private MakeContextCurrentArbDelegate makeContextCurrentArb;

    private MakeContextCurrentExtDelegate makeContextCurrentExt;

    private MakeCurrentDelegate makeCurrent;

    private QueryCurrentContextNvDelegate queryCurrentContextNv;

    private QueryFrameCountNvDelegate queryFrameCountNv;

    private QueryMaxSwapGroupsNvDelegate queryMaxSwapGroupsNv;

    private QueryPbufferArbDelegate queryPbufferArb;

    private QueryPbufferExtDelegate queryPbufferExt;

    private QuerySwapGroupNvDelegate querySwapGroupNv;

    private QueryVideoCaptureDeviceNvDelegate queryVideoCaptureDeviceNv;

    private RealizeLayerPaletteDelegate realizeLayerPalette;

    private ReleasePbufferDcArbDelegate releasePbufferDcArb;

    private ReleasePbufferDcExtDelegate releasePbufferDcExt;

    private ReleaseTexImageArbDelegate releaseTexImageArb;

    private ReleaseVideoCaptureDeviceNvDelegate releaseVideoCaptureDeviceNv;

    private ReleaseVideoDeviceNvDelegate releaseVideoDeviceNv;

    private ReleaseVideoImageNvDelegate releaseVideoImageNv;

    private ResetFrameCountNvDelegate resetFrameCountNv;

    private RestoreBufferRegionArbDelegate restoreBufferRegionArb;

    private SaveBufferRegionArbDelegate saveBufferRegionArb;

    private SendPbufferToVideoNvDelegate sendPbufferToVideoNv;

    private SetLayerPaletteEntriesDelegate setLayerPaletteEntries;

    private SetPbufferAttribArbDelegate setPbufferAttribArb;

    private ShareListsDelegate shareLists;

    private SwapIntervalExtDelegate swapIntervalExt;

    private SwapLayerBuffersDelegate swapLayerBuffers;

    private UseFontBitmapsADelegate useFontBitmapsA;

    private UseFontBitmapsWDelegate useFontBitmapsW;

    private UseFontOutlinesADelegate useFontOutlinesA;

    private UseFontOutlinesWDelegate useFontOutlinesW;

    /// <summary>
    /// Initializes a new instance of the loader for the Windows Extensions to OpenGL.
    /// </summary>
    public WglExtensionsLoader() :
        base("Windows Extensions to OpenGL (WGL)", null)
    {

    }

    /// <summary>
    /// Deletes the specified OpenGL rendering context.
    /// </summary>
    public int InvokeDeleteContext(nint context)
    {
        // Calls the core delegate directly; it is bound as required in OnReloading, so this
        // assumes the library loaded.
        return deleteContext(context);
    }

    /// <summary>
    /// Retrieves the current OpenGL rendering context.
    /// </summary>
    public nint InvokeGetCurrentContext()
    {
        // Returns zero when no rendering context is current on the calling thread;
        // GetExtensionsString relies on that to set HasCurrentContext.
        return getCurrentContext();
    }

    /// <summary>
    /// Retrieves a device context handle with write access to the framebuffer for the 
    /// calling thread's current OpenGL rendering context.
    /// </summary>
    public nint InvokeGetCurrentDc()
    {
        // Returns zero when there is no current context, which makes GetExtensionsString skip the
        // ARB query.
        return getCurrentDc();
    }

    /// <summary>
    /// Returns a string containing the supported extensions for the specified device context.
    /// </summary>
    public string GetExtensionsStringArb(nint deviceContext)
    {
        // Copies the driver's ANSI string into a managed string; a null pointer yields null.
        return Marshal.PtrToStringAnsi(getExtensionsStringArb(deviceContext));
    }

    /// <summary>
    /// Returns a string containing the list of supported extensions.
    /// </summary>
    public string GetExtensionsStringExt()
    {
        // Same marshalling as the ARB form; the delegate is only set once
        // WGL_EXT_extensions_string has been seen or looked up.
        return Marshal.PtrToStringAnsi(getExtensionsStringExt());
    }

    /// <summary>
    /// Retrieves the identifiers of the available GPUs.
    /// </summary>
    public int InvokeGetGpuIds(int maxCount, [ArrayParam] int[] ids)
    {
        // Only usable when SupportsAmdGpuAssociation is true; otherwise the delegate may be unset
        // and the call throws.
        return getGpuIdsAmd(maxCount, ids);
    }

    /// <summary>
    /// Retrieves information about the specified GPU.
    /// </summary>
    public int InvokeGetGpuInfo(int id, int property, int dataType, int size, nint data)
    {
        // The caller owns data and must size it to hold size elements of dataType.
        return getGpuInfoAmd(id, property, dataType, size, data);
    }

    /// <summary>
    /// Gets a pointer to the function with the specified name in the context of the calling thread's current OpenGL rendering context.
    /// </summary>
    public nint InvokeGetProcAddress(string name)
    {
        // The result depends on the calling thread's current context; zero means the name was not
        // resolved.
        return getProcAddress(name);
    }

    /// <summary>
    /// Makes the specified rendering context current on the specified device context.
    /// </summary>
    public int InvokeMakeCurrent(nint deviceContext, nint context)
    {
        // Passing zero for context releases the thread's current context.
        return makeCurrent(deviceContext, context);
    }

    /// <summary>
    /// Sets the swap interval for the current context.
    /// </summary>
    public int InvokeSwapInterval(int interval)
    {
        // Only usable when SupportsExtSwapControl is true.
        return swapIntervalExt(interval);
    }
    /// <inheritdoc/>
    protected override int GetLastError()
    {
        return TinmanException.GetLastError();
    }

    /// <inheritdoc/>
    protected override void OnReloading()
    {
        // Core wgl functions are exported by the system library itself and are requested as
        // required, unlike the extension functions below, which are optional.
        this.TryGetStdcallDelegate("wglCopyContext", -1, out copyContext, true);
        this.TryGetStdcallDelegate("wglCreateContext", -1, out createContext, true);
        this.TryGetStdcallDelegate("wglCreateLayerContext", -1, out createLayerContext, true);
        this.TryGetStdcallDelegate("wglDeleteContext", -1, out deleteContext, true);
        this.TryGetStdcallDelegate("wglDescribeLayerPlane", -1, out describeLayerPlane, true);
        this.TryGetStdcallDelegate("wglGetCurrentContext", -1, out getCurrentContext, true);
        this.TryGetStdcallDelegate("wglGetCurrentDC", -1, out getCurrentDc, true);
        this.TryGetStdcallDelegate("wglGetLayerPaletteEntries", -1, out getLayerPaletteEntries, true);
        this.TryGetStdcallDelegate("wglGetProcAddress", -1, out getProcAddress, true);
        this.TryGetStdcallDelegate("wglMakeCurrent", -1, out makeCurrent, true);
        this.TryGetStdcallDelegate("wglRealizeLayerPalette", -1, out realizeLayerPalette, true);
        this.TryGetStdcallDelegate("wglSetLayerPaletteEntries", -1, out setLayerPaletteEntries, true);
        this.TryGetStdcallDelegate("wglShareLists", -1, out shareLists, true);
        this.TryGetStdcallDelegate("wglSwapLayerBuffers", -1, out swapLayerBuffers, true);
        this.TryGetStdcallDelegate("wglUseFontBitmapsA", -1, out useFontBitmapsA, true);
        this.TryGetStdcallDelegate("wglUseFontBitmapsW", -1, out useFontBitmapsW, true);
        this.TryGetStdcallDelegate("wglUseFontOutlinesA", -1, out useFontOutlinesA, true);
        this.TryGetStdcallDelegate("wglUseFontOutlinesW", -1, out useFontOutlinesW, true);

        // Reused by every extension block below; each block overwrites it before use.
        var supported = false;

        // Each extension block starts from whether the driver lists the name, then ANDs in each
        // entry point lookup, so the flag is true only if the name is listed and every function of
        // that extension resolved. The non-short-circuit &= still attempts every lookup after one
        // fails.
        if ((supported = HasExtension("WGL_AMD_gpu_association")))
        {
            supported &= this.TryGetStdcallDelegate("wglBlitContextFramebufferAMD", -1, out blitContextFramebufferAmd, false);
            supported &= this.TryGetStdcallDelegate("wglCreateAssociatedContextAMD", -1, out createAssociatedContextAmd, false);
            supported &= this.TryGetStdcallDelegate("wglCreateAssociatedContextAttribsAMD", -1, out createAssociatedContextAttribsAmd, false);
            supported &= this.TryGetStdcallDelegate("wglDeleteAssociatedContextAMD", -1, out deleteAssociatedContextAmd, false);
            supported &= this.TryGetStdcallDelegate("wglGetContextGPUIDAMD", -1, out getContextGpuIdAmd, false);
            supported &= this.TryGetStdcallDelegate("wglGetCurrentAssociatedContextAMD", -1, out getCurrentAssociatedContextAmd, false);
            // InvokeGetGpuIds and InvokeGetGpuInfo call these delegates directly and rely on
            // SupportsAmdGpuAssociation being true.
            supported &= this.TryGetStdcallDelegate("wglGetGPUIDsAMD", -1, out getGpuIdsAmd, false);
            supported &= this.TryGetStdcallDelegate("wglGetGPUInfoAMD", -1, out getGpuInfoAmd, false);
            supported &= this.TryGetStdcallDelegate("wglMakeAssociatedContextCurrentAMD", -1, out makeAssociatedContextCurrentAmd, false);
        }
        SupportsAmdGpuAssociation = supported;

        if ((supported = HasExtension("WGL_ARB_buffer_region")))
        {
            supported &= this.TryGetStdcallDelegate("wglCreateBufferRegionARB", -1, out createBufferRegionArb, false);
            supported &= this.TryGetStdcallDelegate("wglDeleteBufferRegionARB", -1, out deleteBufferRegionArb, false);
            supported &= this.TryGetStdcallDelegate("wglRestoreBufferRegionARB", -1, out restoreBufferRegionArb, false);
            supported &= this.TryGetStdcallDelegate("wglSaveBufferRegionARB", -1, out saveBufferRegionArb, false);
        }
        SupportsArbBufferRegion = supported;

        // Extensions that add only tokens and no functions need just the name check.
        SupportsArbContextFlushControl = HasExtension("WGL_ARB_context_flush_control");

        // wglCreateContextAttribsARB is the only entry point of this extension, so the flag
        // depends on that one lookup.
        if ((supported = HasExtension("WGL_ARB_create_context")))
        {
            supported &= this.TryGetStdcallDelegate("wglCreateContextAttribsARB", -1, out createContextAttribsArb, false);
        }
        SupportsArbCreateContext = supported;

        SupportsArbCreateContextNoError = HasExtension("WGL_ARB_create_context_no_error");
        SupportsArbCreateContextProfile = HasExtension("WGL_ARB_create_context_profile");
        SupportsArbCreateContextRobustness = HasExtension("WGL_ARB_create_context_robustness");

        // getExtensionsStringArb may already be set by GetExtensionsString; it is looked up again
        // here so the flag reflects the resolution.
        if ((supported = HasExtension("WGL_ARB_extensions_string")))
        {
            supported &= this.TryGetStdcallDelegate("wglGetExtensionsStringARB", -1, out getExtensionsStringArb, false);
        }
        SupportsArbExtensionsString = supported;

        SupportsArbFramebufferSrgb = HasExtension("WGL_ARB_framebuffer_sRGB");

        if ((supported = HasExtension("WGL_ARB_make_current_read")))
        {
            supported &= this.TryGetStdcallDelegate("wglGetCurrentReadDCARB", -1, out getCurrentReadDcArb, false);
            supported &= this.TryGetStdcallDelegate("wglMakeContextCurrentARB", -1, out makeContextCurrentArb, false);
        }
        SupportsArbMakeCurrentRead = supported;

        SupportsArbMultisample = HasExtension("WGL_ARB_multisample");

        if ((supported = HasExtension("WGL_ARB_pbuffer")))
        {
            supported &= this.TryGetStdcallDelegate("wglCreatePbufferARB", -1, out createPbufferArb, false);
            supported &= this.TryGetStdcallDelegate("wglDestroyPbufferARB", -1, out destroyPbufferArb, false);
            supported &= this.TryGetStdcallDelegate("wglGetPbufferDCARB", -1, out getPbufferDcArb, false);
            supported &= this.TryGetStdcallDelegate("wglQueryPbufferARB", -1, out queryPbufferArb, false);
            supported &= this.TryGetStdcallDelegate("wglReleasePbufferDCARB", -1, out releasePbufferDcArb, false);
        }
        SupportsArbPbuffer = supported;

        if ((supported = HasExtension("WGL_ARB_pixel_format")))
        {
            supported &= this.TryGetStdcallDelegate("wglChoosePixelFormatARB", -1, out choosePixelFormatArb, false);
            supported &= this.TryGetStdcallDelegate("wglGetPixelFormatAttribfvARB", -1, out getPixelFormatAttribFvArb, false);
            supported &= this.TryGetStdcallDelegate("wglGetPixelFormatAttribivARB", -1, out getPixelFormatAttribIvArb, false);
        }
        SupportsArbPixelFormat = supported;

        SupportsArbPixelFormatFloat = HasExtension("WGL_ARB_pixel_format_float");

        if ((supported = HasExtension("WGL_ARB_render_texture")))
        {
            supported &= this.TryGetStdcallDelegate("wglBindTexImageARB", -1, out bindTexImageArb, false);
            supported &= this.TryGetStdcallDelegate("wglReleaseTexImageARB", -1, out releaseTexImageArb, false);
            supported &= this.TryGetStdcallDelegate("wglSetPbufferAttribARB", -1, out setPbufferAttribArb, false);
        }
        SupportsArbRenderTexture = supported;

        SupportsArbRobustnessApplicationIsolation = HasExtension("WGL_ARB_robustness_application_isolation");
        SupportsArbRobustnessShareGroupIsolation = HasExtension("WGL_ARB_robustness_share_group_isolation");
        SupportsAtiPixelFormatFloat = HasExtension("WGL_ATI_pixel_format_float");
        SupportsAtiRenderTextureRectangle = HasExtension("WGL_ATI_render_texture_rectangle");
        SupportsExtColorspace = HasExtension("WGL_EXT_colorspace");
        SupportsExtCreateContextEsProfile = HasExtension("WGL_EXT_create_context_es_profile");
        SupportsExtCreateContextEs2Profile = HasExtension("WGL_EXT_create_context_es2_profile");
        SupportsExtDepthFloat = HasExtension("WGL_EXT_depth_float");

        if ((supported = HasExtension("WGL_EXT_display_color_table")))
        {
            supported &= this.TryGetStdcallDelegate("wglBindDisplayColorTableEXT", -1, out bindDisplayColorTableExt, false);
            supported &= this.TryGetStdcallDelegate("wglCreateDisplayColorTableEXT", -1, out createDisplayColorTableExt, false);
            supported &= this.TryGetStdcallDelegate("wglDestroyDisplayColorTableEXT", -1, out destroyDisplayColorTableExt, false);
            supported &= this.TryGetStdcallDelegate("wglLoadDisplayColorTableEXT", -1, out loadDisplayColorTableExt, false);
        }
        SupportsExtDisplayColorTable = supported;

        // Same as the ARB extensions string block, for the variant that takes no device context.
        if ((supported = HasExtension("WGL_EXT_extensions_string")))
        {
            supported &= this.TryGetStdcallDelegate("wglGetExtensionsStringEXT", -1, out getExtensionsStringExt, false);
        }
        SupportsExtExtensionsString = supported;

        SupportsExtFramebufferSrgb = HasExtension("WGL_EXT_framebuffer_sRGB");

        if ((supported = HasExtension("WGL_EXT_make_current_read")))
        {
            supported &= this.TryGetStdcallDelegate("wglGetCurrentReadDCEXT", -1, out getCurrentReadDcExt, false);
            supported &= this.TryGetStdcallDelegate("wglMakeContextCurrentEXT", -1, out makeContextCurrentExt, false);
        }
        SupportsExtMakeCurrentRead = supported;

        SupportsExtMultisample = HasExtension("WGL_EXT_multisample");

        if ((supported = HasExtension("WGL_EXT_pbuffer")))
        {
            supported &= this.TryGetStdcallDelegate("wglCreatePbufferEXT", -1, out createPbufferExt, false);
            supported &= this.TryGetStdcallDelegate("wglDestroyPbufferEXT", -1, out destroyPbufferExt, false);
            supported &= this.TryGetStdcallDelegate("wglGetPbufferDCEXT", -1, out getPbufferDcExt, false);
            supported &= this.TryGetStdcallDelegate("wglQueryPbufferEXT", -1, out queryPbufferExt, false);
            supported &= this.TryGetStdcallDelegate("wglReleasePbufferDCEXT", -1, out releasePbufferDcExt, false);
        }
        SupportsExtPbuffer = supported;

        if ((supported = HasExtension("WGL_EXT_pixel_format")))
        {
            supported &= this.TryGetStdcallDelegate("wglChoosePixelFormatEXT", -1, out choosePixelFormatExt, false);
            supported &= this.TryGetStdcallDelegate("wglGetPixelFormatAttribfvEXT", -1, out getPixelFormatAttribFvExt, false);
            supported &= this.TryGetStdcallDelegate("wglGetPixelFormatAttribivEXT", -1, out getPixelFormatAttribIvExt, false);
        }
        SupportsExtPixelFormat = supported;

        SupportsExtPixelFormatPackedFloat = HasExtension("WGL_EXT_pixel_format_packed_float");

        // InvokeSwapInterval calls this delegate directly, so it should only be used when
        // SupportsExtSwapControl is true.
        if ((supported = HasExtension("WGL_EXT_swap_control")))
        {
            supported &= this.TryGetStdcallDelegate("wglGetSwapIntervalEXT", -1, out getSwapIntervalExt, false);
            supported &= this.TryGetStdcallDelegate("wglSwapIntervalEXT", -1, out swapIntervalExt, false);
        }
        SupportsExtSwapControl = supported;

        if ((supported = HasExtension("WGL_NV_copy_image")))
        {
            supported &= this.TryGetStdcallDelegate("wglCopyImageSubDataNV", -1, out copyImageSubDataNv, false);
        }
        SupportsNvCopyImage = supported;

        if ((supported = HasExtension("WGL_NV_delay_before_swap")))
        {
            supported &= this.TryGetStdcallDelegate("wglDelayBeforeSwapNV", -1, out delayBeforeSwapNv, false);
        }
        SupportsNvDelayBeforeSwap = supported;

        if ((supported = HasExtension("WGL_NV_DX_interop")))
        {
            supported &= this.TryGetStdcallDelegate("wglDXCloseDeviceNV", -1, out dxCloseDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXLockObjectsNV", -1, out dxLockObjectsNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXObjectAccessNV", -1, out dxObjectAccessNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXOpenDeviceNV", -1, out dxOpenDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXRegisterObjectNV", -1, out dxRegisterObjectNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXSetResourceShareHandleNV", -1, out dxSetResourceShareHandleNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXUnlockObjectsNV", -1, out dxUnlockObjectsNv, false);
            supported &= this.TryGetStdcallDelegate("wglDXUnregisterObjectNV", -1, out dxUnregisterObjectNv, false);
        }
        SupportsNvDxInterop = supported;

        SupportsNvFloatBuffer = HasExtension("WGL_NV_float_buffer");

        if ((supported = HasExtension("WGL_NV_gpu_affinity")))
        {
            supported &= this.TryGetStdcallDelegate("wglCreateAffinityDCNV", -1, out createAffinityDcNv, false);
            supported &= this.TryGetStdcallDelegate("wglDeleteDCNV", -1, out deleteDcNv, false);
            supported &= this.TryGetStdcallDelegate("wglEnumGpuDevicesNV", -1, out enumGpuDevicesNv, false);
            supported &= this.TryGetStdcallDelegate("wglEnumGpusFromAffinityDCNV", -1, out enumGpusFromAffinityDcNv, false);
            supported &= this.TryGetStdcallDelegate("wglEnumGpusNV", -1, out enumGpusNv, false);
        }
        SupportsNvGpuAffinity = supported;

        SupportsNvMultigpuContext = HasExtension("WGL_NV_multigpu_context");
        SupportsNvMultisampleCoverage = HasExtension("WGL_NV_multisample_coverage");

        if ((supported = HasExtension("WGL_NV_present_video")))
        {
            supported &= this.TryGetStdcallDelegate("wglBindVideoDeviceNV", -1, out bindVideoDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglEnumerateVideoDevicesNV", -1, out enumerateVideoDevicesNv, false);
            supported &= this.TryGetStdcallDelegate("wglQueryCurrentContextNV", -1, out queryCurrentContextNv, false);
        }
        SupportsNvPresentVideo = supported;

        SupportsNvRenderDepthTexture = HasExtension("WGL_NV_render_depth_texture");
        SupportsNvRenderTextureRectangle = HasExtension("WGL_NV_render_texture_rectangle");

        if ((supported = HasExtension("WGL_NV_swap_group")))
        {
            supported &= this.TryGetStdcallDelegate("wglBindSwapBarrierNV", -1, out bindSwapBarrierNv, false);
            supported &= this.TryGetStdcallDelegate("wglJoinSwapGroupNV", -1, out joinSwapGroupNv, false);
            supported &= this.TryGetStdcallDelegate("wglQueryFrameCountNV", -1, out queryFrameCountNv, false);
            supported &= this.TryGetStdcallDelegate("wglQueryMaxSwapGroupsNV", -1, out queryMaxSwapGroupsNv, false);
            supported &= this.TryGetStdcallDelegate("wglQuerySwapGroupNV", -1, out querySwapGroupNv, false);
            supported &= this.TryGetStdcallDelegate("wglResetFrameCountNV", -1, out resetFrameCountNv, false);
        }
        SupportsNvSwapGroup = supported;

        if ((supported = HasExtension("WGL_NV_vertex_array_range")))
        {
            supported &= this.TryGetStdcallDelegate("wglAllocateMemoryNV", -1, out allocateMemoryNv, false);
            supported &= this.TryGetStdcallDelegate("wglFreeMemoryNV", -1, out freeMemoryNv, false);
        }
        SupportsNvVertexArrayRange = supported;

        if ((supported = HasExtension("WGL_NV_video_capture")))
        {
            supported &= this.TryGetStdcallDelegate("wglBindVideoCaptureDeviceNV", -1, out bindVideoCaptureDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglEnumerateVideoCaptureDevicesNV", -1, out enumerateVideoCaptureDevicesNv, false);
            supported &= this.TryGetStdcallDelegate("wglLockVideoCaptureDeviceNV", -1, out lockVideoCaptureDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglQueryVideoCaptureDeviceNV", -1, out queryVideoCaptureDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglReleaseVideoCaptureDeviceNV", -1, out releaseVideoCaptureDeviceNv, false);
        }
        SupportsNvVideoCapture = supported;

        if ((supported = HasExtension("WGL_NV_video_output")))
        {
            supported &= this.TryGetStdcallDelegate("wglBindVideoImageNV", -1, out bindVideoImageNv, false);
            supported &= this.TryGetStdcallDelegate("wglGetVideoDeviceNV", -1, out getVideoDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglGetVideoInfoNV", -1, out getVideoInfoNv, false);
            supported &= this.TryGetStdcallDelegate("wglReleaseVideoDeviceNV", -1, out releaseVideoDeviceNv, false);
            supported &= this.TryGetStdcallDelegate("wglReleaseVideoImageNV", -1, out releaseVideoImageNv, false);
            supported &= this.TryGetStdcallDelegate("wglSendPbufferToVideoNV", -1, out sendPbufferToVideoNv, false);
        }
        SupportsNvVideoOutput = supported;
    }

    /// <inheritdoc/>
    protected override void AddSearchPaths(IMatchTest<string> names)
    {
        // The system OpenGL library that exports the core wgl functions.
        names.Add("Opengl32.dll");
    }

    /// <inheritdoc/>
    protected override string GetExtensionName(int index)
    {
        // Nothing can be queried before the library is loaded, so null is returned and callers see
        // no extensions.
        if (!IsLoaded)
            return null;

        // Only one extensions string is produced, so any index above zero ends the enumeration by
        // returning null.
        if (index > 0)
            return null;

        // Record whether a rendering context is current.
        HasCurrentContext = InvokeGetCurrentContext() != nint.Zero;

        // The ARB query needs a device context; without a current one it is skipped and only the
        // EXT query, which takes no device context, is tried.
        var wglGetCurrentDC = InvokeGetCurrentDc();
        // The delegate is resolved here rather than relying on OnReloading, because the extension
        // flags are computed from this very string and cannot yet say whether the ARB entry point
        // exists.
        if (wglGetCurrentDC != nint.Zero && this.TryGetStdcallDelegate("wglGetExtensionsStringARB", -1, out getExtensionsStringArb, false))
        {
            string extensions;
            // A null pointer from the driver marshals to a null string, in which case the EXT
            // query is tried next.
            if ((extensions = GetExtensionsStringArb(wglGetCurrentDC)) != null)
                return extensions;
        }

        // Also resolved on demand for the same reason as the ARB query above.
        if (this.TryGetStdcallDelegate("wglGetExtensionsStringEXT", -1, out getExtensionsStringExt, false))
        {
            string extensions;
            if ((extensions = GetExtensionsStringExt()) != null)
                return extensions;
        }

        // Null tells the caller that no extension list could be obtained, so every extension flag
        // ends up false.
        return null;
    }

    /// <inheritdoc/>
    protected override nint LookupSymbol(string name)
    {
        // Driver entry points for extension functions are only resolvable through
        // wglGetProcAddress while a rendering context is current, so it is tried first only when
        // the last extension query saw a current context; otherwise it would return zero for every
        // name.
        if (HasCurrentContext)
        {
            var entryPoint = InvokeGetProcAddress(name);
            if (entryPoint != nint.Zero)
                return entryPoint;
        }
        // Falls back to the exported symbol of the loaded library, which covers the core wgl
        // functions and any name wglGetProcAddress could not resolve.
        return base.LookupSymbol(name);
    }
}
