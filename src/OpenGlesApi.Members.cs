using System;
using System.Runtime.InteropServices;

internal sealed partial class OpenGlesApi
{
	/// <summary>
	/// Log channel of the GLES binding; set by the static constructor.
	/// </summary>
	private static readonly LogChannel api;

	public static LogChannel Api => api;

	private bool hasAmdCompressed3dcTexture, hasAmdCompressedAtcTexture, hasAmdFramebufferMultisampleAdvanced, hasAmdPerformanceMonitor, hasAmdProgramBinaryZ400, hasAngleDepthTexture, hasAngleFramebufferBlit, hasAngleFramebufferMultisample, hasAnglePackReverseRowOrder, hasAngleProgramBinary, hasAngleTextureCompressionDxt3, hasAngleTextureCompressionDxt5, hasAngleTextureUsage, hasAngleTranslatedShaderSource, hasExtBaseInstance, hasExtBlendFuncExtended,
		hasExtBufferStorage, hasExtClearTexture, hasExtClipControl, hasExtClipCullDistance, hasExtCopyImage, hasExtDebugLabel, hasExtDebugMarker, hasExtDepthClamp, hasExtDiscardFramebuffer, hasExtDisjointTimerQuery, hasExtDrawBuffersIndexed, hasExtDrawElementsBaseVertex, hasExtDrawTransformFeedback, hasExtEglImageStorage, hasExtEglImageStorageCompression, hasExtExternalBuffer, hasExtFragmentShadingRate, hasExtFramebufferBlitLayers,
		hasExtGeometryShader, hasExtMemoryObject, hasExtMemoryObjectFd, hasExtMemoryObjectWin32, hasExtMultiDrawArrays, hasExtMultiDrawIndirect, hasExtMultisampledCompatibility, hasExtMultisampledRenderToTexture, hasExtMultiviewDrawBuffers, hasExtOcclusionQueryBoolean, hasExtPolygonOffsetClamp, hasExtPrimitiveBoundingBox, hasExtProtectedTextures, hasExtPvrtcSRGB, hasExtRasterMultisample, hasExtReadFormatBgra, hasExtRenderSnorm, hasExtRobustness,
		hasExtSemaphore, hasExtSemaphoreFd, hasExtSemaphoreWin32, hasExtSeparateShaderObjects, hasExtShaderFramebufferFetch, hasExtShaderFramebufferFetchNonCoherent, hasExtShaderPixelLocalStorage, hasExtShaderPixelLocalStorage2, hasExtSparseTexture, hasExtSRGB, hasExtSRGBWriteControl, hasExtTessellationShader, hasExtTextureBorderClamp, hasExtTextureBuffer, hasExtTextureCompressionAstcDecodeMode, hasExtTextureCompressionBptc, hasExtTextureCompressionDxt1, hasExtTextureCompressionRgtc,
		hasExtTextureCompressionS3tc, hasExtTextureCompressionS3tcSrgb, hasExtTextureCubeMapArray, hasExtTextureFilterAnisotropic, hasExtTextureFilterMinmax, hasExtTextureFormatBgra8888, hasExtTextureFormatSRGBOverride, hasExtTextureMirrorClampToEdge, hasExtTextureNorm16, hasExtTextureSRGBDecode, hasExtTextureSRGBR8, hasExtTextureSRGBRg8, hasExtTextureStorage, hasExtTextureStorageCompression, hasExtTextureView, hasExtWin32KeyedMutex, hasExtWindowRectangles, hasExtYuvTarget,
		hasIntelBlackholeRender, hasIntelConservativeRasterization, hasIntelFramebufferCmaa, hasIntelPerformanceQuery, hasKhrBlendEquationAdvanced, hasKhrBlendEquationAdvancedCoherent, hasKhrContextFlushControl, hasKhrDebug, hasKhrNoError, hasKhrParallelShaderCompile, hasKhrRobustness, hasKhrShaderSubgroup, hasKhrTextureCompressionAstcHdr, hasKhrTextureCompressionAstcLdr, hasNvBindlessTexture, hasNvBlendEquationAdvanced, hasNvBlendEquationAdvancedCoherent, hasNvBlendMinmaxFactor,
		hasNvClipSpaceWScaling, hasNvConditionalRender, hasNvConservativeRaster, hasNvConservativeRasterPreSnap, hasNvConservativeRasterPreSnapTriangles, hasNvCoverageSample, hasNvDepthNonlinear, hasNvDrawBuffers, hasNvDrawVulkanImage, hasNvFence, hasNvFillRectangle, hasNvFragmentCoverageToColor, hasNvFramebufferMixedSamples, hasNvGpuShader5, hasNvInternalformatSampleQuery, hasNvMemoryAttachment, hasNvMemoryObjectSparse, hasNvMeshShader,
		hasNvPathRendering, hasNvPathRenderingSharedEdge, hasNvPolygonMode, hasNvPrimitiveShadingRate, hasNvReadBuffer, hasNvRepresentativeFragmentTest, hasNvSampleLocations, hasNvScissorExclusive, hasNvShaderSubgroupPartitioned, hasNvShadingRateImage, hasNvSRGBFormats, hasNvTextureBorderClamp, hasNvTimelineSemaphore, hasNvViewportArray, hasNvViewportSwizzle, hasOesCompressedEtc1Rgb8Texture, hasOesCompressedPalettedTexture, hasOesCopyImage,
		hasOesDepth32, hasOesDrawBuffersIndexed, hasOesDrawElementsBaseVertex, hasOesEglImage, hasOesEglImageExternal, hasOesGeometryShader, hasOesMapbuffer, hasOesPrimitiveBoundingBox, hasOesRequiredInternalformat, hasOesSampleShading, hasOesShaderMultisampleInterpolation, hasOesStencil1, hasOesStencil4, hasOesTessellationShader, hasOesTexture3d, hasOesTextureBorderClamp, hasOesTextureBuffer, hasOesTextureCompressionAstc,
		hasOesTextureCubeMapArray, hasOesTextureHalfFloat, hasOesTextureStencil8, hasOesTextureStorageMultisample2dArray, hasOesTextureView, hasOesVertexHalfFloat, hasOesVertexType1010102, hasOesViewportArray, hasVersion31, hasVersion32;

	private fyp agki;
	private fyq agkj;
	private fyr agkk;
	private fys agkl;
	private fyt agkm;
	private fyu agkn;
	private fyv agko;
	private fyw agkp;
	private fyx agkq;
	private fyy agkr;
	private fyz agks;
	private fza agkt;
	private fzb agku;
	private fzc agkv;
	private fzd agkw;
	private fze agkx;
	private fzf agky;
	private fzg agkz;
	private fzh agla;
	private fzi aglb;
	private fzj aglc;
	private fzk agld;
	private fzl agle;
	private fzm aglf;
	private fzn aglg;
	private fzo aglh;
	private fzp agli;
	private fzq aglj;
	private fzr aglk;
	private fzs agll;
	private fzt aglm;
	private fzu agln;
	private fzv aglo;
	private fzw aglp;
	private fzx aglq;
	private fzy aglr;
	private fzz agls;
	private gaa aglt;
	private gab aglu;
	private gac aglv;
	private gad aglw;
	private gae aglx;
	private gaf agly;
	private gag aglz;
	private gah agma;
	private gai agmb;
	private gaj agmc;
	private gak agmd;
	private gal agme;
	private gam agmf;
	private gan agmg;
	private gao agmh;
	private gap agmi;
	private gaq agmj;
	private gar agmk;
	private gas agml;
	private gat agmm;
	private gau agmn;
	private gav agmo;
	private gaw agmp;
	private gax agmq;
	private gay agmr;
	private gaz agms;
	private gba agmt;
	private gbb agmu;
	private gbc agmv;
	private gbd agmw;
	private gbe agmx;
	private gbf agmy;
	private gbg agmz;
	private gbh agna;
	private gbi agnb;
	private gbj agnc;
	private gbk agnd;
	private gbl agne;
	private gbm agnf;
	private gbn agng;
	private gbo agnh;
	private gbp agni;
	private gbq agnj;
	private gbr agnk;
	private gbs agnl;
	private gbt agnm;
	private gbu agnn;
	private gbv agno;
	private gbw agnp;
	private gbx agnq;
	private gby agnr;
	private gbz agns;
	private gca agnt;
	private gcb agnu;
	private gcc agnv;
	private gcd agnw;
	private gce agnx;
	private gcf agny;
	private gcg agnz;
	private gch agoa;
	private gci agob;
	private gcj agoc;
	private gck agod;
	private gcl agoe;
	private gcm agof;
	private gcn agog;
	private gco agoh;
	private gcp agoi;
	private gcq agoj;
	private gcr agok;
	private gcs agol;
	private gct agom;
	private gcu agon;
	private gcv agoo;
	private gcw agop;
	private gcx agoq;
	private gcy agor;
	private gcz agos;
	private gda agot;
	private gdb agou;
	private gdc agov;
	private gdd agow;
	private gde agox;
	private gdf agoy;
	private gdg agoz;
	private gdh agpa;
	private gdi agpb;
	private gdj agpc;
	private gdk agpd;
	private gdl agpe;
	private gdm agpf;
	private gdn agpg;
	private gdo agph;
	private gdp agpi;
	private gdq agpj;
	private gdr agpk;
	private gds agpl;
	private gdt agpm;
	private gdu agpn;
	private gdv agpo;
	private gdw agpp;
	private gdx agpq;
	private gdy agpr;
	private gdz agps;
	private gea agpt;
	private geb agpu;
	private gec agpv;
	private ged agpw;
	private gee agpx;
	private gef agpy;
	private geg agpz;
	private geh agqa;
	private gei agqb;
	private gej agqc;
	private gek agqd;
	private gel agqe;
	private gem agqf;
	private gen agqg;
	private geo agqh;
	private gep agqi;
	private geq agqj;
	private ger agqk;
	private ges agql;
	private geu agqm;
	private gev agqn;
	private gew agqo;
	private gex agqp;
	private gey agqq;
	private gez agqr;
	private gfa agqs;
	private gfb agqt;
	private gfc agqu;
	private gfd agqv;
	private gfe agqw;
	private gff agqx;
	private gfg agqy;
	private gfh agqz;
	private gfi agra;
	private gfj agrb;
	private gfk agrc;
	private gfl agrd;
	private gfm agre;
	private gfn agrf;
	private gfo agrg;
	private gfp agrh;
	private gfq agri;
	private gfr agrj;
	private gfs agrk;
	private gft agrl;
	private gfu agrm;
	private gfv agrn;
	private gfw agro;
	private gfx agrp;
	private gfy agrq;
	private gfz agrr;
	private gga agrs;
	private ggb agrt;
	private ggc agru;
	private ggd agrv;
	private gge agrw;
	private ggf agrx;
	private ggg agry;
	private ggh agrz;
	private ggi agsa;
	private ggj agsb;
	private ggk agsc;
	private ggl agsd;
	private ggm agse;
	private ggn agsf;
	private ggo agsg;
	private ggp agsh;
	private ggq agsi;
	private ggr agsj;
	private ggs agsk;
	private ggt agsl;
	private ggu agsm;
	private ggv agsn;
	private ggw agso;
	private ggx agsp;
	private ggy agsq;
	private ggz agsr;
	private gha agss;
	private ghb agst;
	private ghc agsu;
	private ghd agsv;
	private ghe agsw;
	private ghf agsx;
	private ghg agsy;
	private ghh agsz;
	private ghi agta;
	private ghj agtb;
	private ghk agtc;
	private ghl agtd;
	private ghm agte;
	private ghn agtf;
	private gho agtg;
	private ghp agth;
	private ghq agti;
	private ghr agtj;
	private ghs agtk;
	private ght agtl;
	private ghu agtm;
	private ghv agtn;
	private ghw agto;
	private ghx agtp;
	private ghy agtq;
	private ghz agtr;
	private gia agts;
	private gib agtt;
	private gic agtu;
	private gid agtv;
	private gie agtw;
	private gif agtx;
	private gig agty;
	private gih agtz;
	private gii agua;
	private gij agub;
	private gik aguc;
	private gil agud;
	private gim ague;
	private gin aguf;
	private gio agug;
	private gip aguh;
	private giq agui;
	private gir aguj;
	private gis aguk;
	private git agul;
	private giu agum;
	private giv agun;
	private giw aguo;
	private gix agup;
	private giy aguq;
	private giz agur;
	private gja agus;
	private gjb agut;
	private gjc aguu;
	private gjd aguv;
	private gje aguw;
	private gjf agux;
	private gjg aguy;
	private gjh aguz;
	private gji agva;
	private gjj agvb;
	private gjk agvc;
	private gjl agvd;
	private gjm agve;
	private gjn agvf;
	private gjo agvg;
	private gjp agvh;
	private gjq agvi;
	private gjr agvj;
	private gjs agvk;
	private gjt agvl;
	private gju agvm;
	private gjv agvn;
	private gjw agvo;
	private gjx agvp;
	private gjy agvq;
	private gjz agvr;
	private gka agvs;
	private gkb agvt;
	private gkc agvu;
	private gkd agvv;
	private gke agvw;
	private gkf agvx;
	private gkg agvy;
	private gkh agvz;
	private gki agwa;
	private gkj agwb;
	private gkk agwc;
	private gkl agwd;
	private gkm agwe;
	private gkn agwf;
	private gko agwg;
	private gkp agwh;
	private gkq agwi;
	private gkr agwj;
	private gks agwk;
	private gkt agwl;
	private gku agwm;
	private gkv agwn;
	private gkw agwo;
	private gkx agwp;
	private gky agwq;
	private gkz agwr;
	private gla agws;
	private glb agwt;
	private glc agwu;
	private gld agwv;
	private gle agww;
	private glf agwx;
	private glg agwy;
	private glh agwz;
	private gli agxa;
	private glj agxb;
	private glk agxc;
	private gll agxd;
	private glm agxe;
	private gln agxf;
	private glo agxg;
	private glp agxh;
	private glq agxi;
	private glr agxj;
	private gls agxk;
	private glt agxl;
	private glu agxm;
	private glv agxn;
	private glw agxo;
	private glx agxp;
	private gly agxq;
	private glz agxr;
	private gma agxs;
	private gmb agxt;
	private gmc agxu;
	private gmd agxv;
	private gme agxw;
	private gmf agxx;
	private gmg agxy;
	private gmh agxz;
	private gmi agya;
	private gmj agyb;
	private gmk agyc;
	private gml agyd;
	private gmm agye;
	private gmn agyf;
	private gmo agyg;
	private gmp agyh;
	private gmq agyi;
	private gmr agyj;
	private gms agyk;
	private gmt agyl;
	private gmu agym;
	private gmv agyn;
	private gmw agyo;
	private gmx agyp;
	private gmy agyq;
	private gmz agyr;
	private gna agys;
	private gnb agyt;
	private gnc agyu;
	private gnd agyv;
	private gne agyw;
	private gnf agyx;
	private gng agyy;
	private gnh agyz;
	private gni agza;
	private gnj agzb;
	private gnk agzc;
	private gnl agzd;
	private gnm agze;
	private gnn agzf;
	private gno agzg;
	private gnp agzh;
	private gnq agzi;
	private gnr agzj;
	private gns agzk;
	private gnt agzl;
	private gnu agzm;
	private gnv agzn;
	private gnw agzo;
	private gnx agzp;
	private gny agzq;
	private gnz agzr;
	private goa agzs;
	private gob agzt;
	private goc agzu;
	private god agzv;
	private goe agzw;
	private gof agzx;
	private gog agzy;
	private goh agzz;
	private goi ahaa;
	private goj ahab;
	private gok ahac;
	private gol ahad;
	private gom ahae;
	private gon ahaf;
	private goo ahag;
	private gop ahah;
	private goq ahai;
	private gor ahaj;
	private gos ahak;
	private got ahal;
	private gou aham;
	private gov ahan;
	private gow ahao;
	private gox ahap;
	private goy ahaq;
	private goz ahar;
	private gpa ahas;
	private gpb ahat;
	private gpc ahau;
	private gpd ahav;
	private gpe ahaw;
	private gpf ahax;
	private gpg ahay;
	private gph ahaz;
	private gpi ahba;
	private gpj ahbb;
	private gpk ahbc;
	private gpl ahbd;
	private gpm ahbe;
	private gpn ahbf;
	private gpo ahbg;
	private gpp ahbh;
	private gpq ahbi;
	private gpr ahbj;
	private gps ahbk;
	private gpt ahbl;
	private gpu ahbm;
	private gpv ahbn;
	private gpw ahbo;
	private gpx ahbp;
	private gpy ahbq;
	private gpz ahbr;
	private gqa ahbs;
	private gqb ahbt;
	private gqc ahbu;
	private gqd ahbv;
	private gqe ahbw;
	private gqf ahbx;
	private gqg ahby;
	private gqh ahbz;
	private gqi ahca;
	private gqj ahcb;
	private gqk ahcc;
	private gql ahcd;
	private gqm ahce;
	private gqn ahcf;
	private gqo ahcg;
	private gqp ahch;
	private gqq ahci;
	private gqr ahcj;
	private gqs ahck;
	private gqt ahcl;
	private gqu ahcm;
	private gqv ahcn;
	private gqw ahco;
	private gqx ahcp;
	private gqy ahcq;
	private gqz ahcr;
	private gra ahcs;
	private grb ahct;
	private grc ahcu;
	private grd ahcv;
	private gre ahcw;
	private grf ahcx;
	private grg ahcy;
	private grh ahcz;
	private gri ahda;
	private grj ahdb;
	private grk ahdc;
	private grl ahdd;
	private grm ahde;
	private grn ahdf;
	private gro ahdg;
	private grp ahdh;
	private grq ahdi;
	private grr ahdj;
	private grs ahdk;
	private grt ahdl;
	private gru ahdm;
	private grv ahdn;
	private grw ahdo;
	private grx ahdp;
	private gry ahdq;
	private grz ahdr;
	private gsa ahds;
	private gsb ahdt;
	private gsc ahdu;
	private gsd ahdv;
	private gse ahdw;
	private gsf ahdx;
	private gsg ahdy;
	private gsh ahdz;
	private gsi ahea;
	private gsj aheb;
	private gsk ahec;
	private gsl ahed;
	private gsm ahee;
	private gsn ahef;
	private gso aheg;
	private gsp aheh;
	private gsq ahei;
	private gsr ahej;
	private gss ahek;
	private gst ahel;
	private gsu ahem;
	private gsv ahen;
	private gsw aheo;
	private gsx ahep;
	private gsy aheq;
	private gsz aher;
	private gta ahes;
	private gtb ahet;
	private gtc aheu;
	private gtd ahev;
	private gte ahew;
	private gtf ahex;
	private gtg ahey;
	private gth ahez;
	private gti ahfa;
	private gtj ahfb;
	private gtk ahfc;
	private gtl ahfd;
	private gtm ahfe;
	private gtn ahff;
	private gto ahfg;
	private gtp ahfh;
	private gtq ahfi;
	private gtr ahfj;
	private gts ahfk;
	private gtt ahfl;
	private gtu ahfm;
	private gtv ahfn;
	private gtw ahfo;
	private gtx ahfp;
	private gty ahfq;
	private gtz ahfr;
	private gua ahfs;
	private gub ahft;
	private guc ahfu;
	private gud ahfv;
	private gue ahfw;
	private guf ahfx;
	private gug ahfy;
	private guh ahfz;
	private gui ahga;
	private guj ahgb;
	private guk ahgc;
	private gul ahgd;
	private gum ahge;
	private gun ahgf;
	private guo ahgg;
	private gup ahgh;
	private guq ahgi;
	private gur ahgj;
	private gus ahgk;
	private gut ahgl;
	private guu ahgm;
	private guv ahgn;
	private guw ahgo;
	private gux ahgp;
	private guy ahgq;
	private guz ahgr;
	private gva ahgs;
	private gvb ahgt;
	private gvc ahgu;
	private gvd ahgv;
	private gve ahgw;
	private gvf ahgx;
	private gvg ahgy;
	private gvh ahgz;
	private gvi ahha;
	private gvj ahhb;
	private gvk ahhc;
	private gvl ahhd;
	private gvm ahhe;
	private gvn ahhf;
	private gvo ahhg;
	private gvp ahhh;
	private gvq ahhi;
	private gvr ahhj;
	private gvs ahhk;
	private gvt ahhl;
	private gvu ahhm;
	private gvv ahhn;
	private gvw ahho;
	private gvx ahhp;
	private gvy ahhq;
	private gvz ahhr;
	private gwa ahhs;
	private gwb ahht;
	private gwc ahhu;
	private gwd ahhv;
	private gwe ahhw;
	private gwf ahhx;
	private gwg ahhy;
	private gwh ahhz;
	private gwi ahia;
	private gwj ahib;
	private gwk ahic;
	private gwl ahid;
	private gwm ahie;
	private gwn ahif;
	private gwo ahig;
	private gwp ahih;
	private gwq ahii;
	private gwr ahij;
	private gws ahik;
	private gwt ahil;
	private gwu ahim;
	private gwv ahin;
	private gww ahio;
	private gwx ahip;
	private gwy ahiq;
	private gwz ahir;
	private gxa ahis;
	private gxb ahit;
	private gxc ahiu;
	private gxd ahiv;
	private gxe ahiw;
	private gxf ahix;
	private gxg ahiy;
	private gxh ahiz;
	private gxi ahja;
	private gxj ahjb;
	private gxk ahjc;
	private gxl ahjd;
	private gxm ahje;
	private gxn ahjf;
	private gxo ahjg;
	private gxp ahjh;
	private gxq ahji;
	private gxr ahjj;
	private gxs ahjk;
	private gxt ahjl;
	private gxu ahjm;
	private gxv ahjn;
	private gxw ahjo;
	private gxx ahjp;
	private gxy ahjq;
	private gxz ahjr;
	private gya ahjs;
	private gyb ahjt;
	private gyc ahju;
	private gyd ahjv;
	private gye ahjw;
	private gyf ahjx;
	private gyg ahjy;
	private gyh ahjz;

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte fyp(int memory, long key, int timeout);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyq(int pipeline, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyr(int pipeline, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fys(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyt();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyu(int program, int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyv(int id, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyw(int monitor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyx(int queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyy(int target, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyz(int target, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fza(int primitiveMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzb(int program, int index, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzc(int target, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzd(int target, int index, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fze(int target, int index, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzf(int program, int color, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzg(int program, int colorNumber, int index, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzh(int target, int framebuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzi(int unit, int texture, int level, byte layered, int layer, int access, int format);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzj(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzk(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzl(int target, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzm(int unit, int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzn(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzo(int target, int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzp(int target, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzq(int array);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzr(int bindingindex, int buffer, IntPtr offset, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzs();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzt(float red, float green, float blue, float alpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzu(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzv(int buf, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzw(int modeRGB, int modeAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzx(int buf, int modeRGB, int modeAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzy(int sfactor, int dfactor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fzz(int buf, int src, int dst);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gaa(int sfactorRGB, int dfactorRGB, int sfactorAlpha, int dfactorAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gab(int buf, int srcRGB, int dstRGB, int srcAlpha, int dstAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gac(int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gad(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, int mask, int filter);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gae(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, int mask, int filter);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gaf(int srcX0, int srcY0, int srcX1, int srcY1, int srcLayer, int dstX0, int dstY0, int dstX1, int dstY1, int dstLayer, int mask, int filter);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gag(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, int mask, int filter);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gah(int target, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gai(int target, IntPtr size, IntPtr data, int usage);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gaj(int target, IntPtr offset, IntPtr size, int memory, long memOffset, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gak(int target, IntPtr size, IntPtr data, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gal(int target, IntPtr offset, IntPtr size, IntPtr clientBuffer, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gam(int target, IntPtr size, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gan(int target, IntPtr offset, IntPtr size, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gao(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gap(int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gaq(int buffer, int drawbuffer, float depth, int stencil);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gar(int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gas(int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gat(int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gau(float red, float green, float blue, float alpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gav(float d);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gaw(int offset, int n, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gax(int s);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gay(int texture, int level, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gaz(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gba(IntPtr sync, int flags, long timeout);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbb(int origin, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbc(byte red, byte green, byte blue, byte alpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbd(int index, byte r, byte g, byte b, byte a);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbe(int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbf(int target, int level, int internalformat, int width, int height, int border, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbg(int target, int level, int internalformat, int width, int height, int depth, int border, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbh(int target, int level, int internalformat, int width, int height, int depth, int border, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbi(int target, int level, int xoffset, int yoffset, int width, int height, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbj(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbk(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbl(int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbm(int readTarget, int writeTarget, IntPtr readOffset, IntPtr writeOffset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbn(int srcName, int srcTarget, int srcLevel, int srcX, int srcY, int srcZ, int dstName, int dstTarget, int dstLevel, int dstX, int dstY, int dstZ, int srcWidth, int srcHeight, int srcDepth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbo(int resultPath, int srcPath);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbp(int target, int level, int internalformat, int x, int y, int width, int height, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbq(int target, int level, int xoffset, int yoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbr(int target, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbs(int target, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbt(byte mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbu(int components);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbv(int n, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbw(int operation);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbx(int numPaths, int pathNameType, IntPtr paths, int pathBase, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gby(int path, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gbz(int numPaths, int pathNameType, IntPtr paths, int pathBase, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gca(int path, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcb(int n, IntPtr memoryObjects);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcc(int queryId, IntPtr queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gcd();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gce(int n, IntPtr semaphores);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gcf(int type);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gcg(int type, int count, IntPtr strings);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gch(int type, int count, IntPtr strings);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gci(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcj(IntPtr callback, IntPtr userParam);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gck(int source, int type, int severity, int count, IntPtr ids, byte enabled);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcl(int source, int type, int id, int severity, int length, IntPtr buf);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcm(int n, IntPtr buffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcn(int n, IntPtr fences);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gco(int n, IntPtr framebuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcp(int n, IntPtr memoryObjects);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcq(int path, int range);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcr(int n, IntPtr monitors);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcs(int queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gct(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcu(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcv(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcw(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcx(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcy(int n, IntPtr renderbuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gcz(int count, IntPtr samplers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gda(int n, IntPtr semaphores);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdb(int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdc(IntPtr sync);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdd(int n, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gde(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdf(int n, IntPtr arrays);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdg(int func);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdh(byte flag);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdi(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdj(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdk(float n, float f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdl(int index, float n, float f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdm(int index, float n, float f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdn(int program, int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdo(int cap);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdp(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdq(int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdr(int target, int numAttachments, IntPtr attachments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gds(int num_groups_x, int num_groups_y, int num_groups_z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdt(IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdu(int mode, int first, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdv(int mode, IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdw(int mode, int first, int count, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdx(int mode, int first, int count, int instancecount, int baseinstance);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdy(int n, IntPtr bufs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gdz(int n, IntPtr location, IntPtr indices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gea(int n, IntPtr bufs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void geb(int mode, int count, int type, IntPtr indices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gec(int mode, int count, int type, IntPtr indices, int basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ged(int mode, int type, IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gee(int mode, int count, int type, IntPtr indices, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gef(int mode, int count, int type, IntPtr indices, int instancecount, int baseinstance);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void geg(int mode, int count, int type, IntPtr indices, int instancecount, int basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void geh(int mode, int count, int type, IntPtr indices, int instancecount, int basevertex, int baseinstance);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gei(IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gej(int first, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gek(int mode, int start, int end, int count, int type, IntPtr indices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gel(int mode, int start, int end, int count, int type, IntPtr indices, int basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gem(int mode, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gen(int mode, int id, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void geo(long vkImage, int sampler, float x0, float y0, float x1, float y1, float z, float s0, float t0, float s1, float t1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gep(int target, IntPtr image);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void geq(int target, IntPtr image, IntPtr attrib_list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ger(int target, IntPtr image);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ges(int cap);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void geu(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gev(int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gew();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gex(int monitor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gey(int queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gez(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfa(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfb();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr gfc(int condition, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfd();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfe(int fence);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gff();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfg(int target, IntPtr offset, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfh(int color);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfi();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfj(int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfk(int target, int size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfl(int target, int attachment, int renderbuffertarget, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfm(int target, int start, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfn(int target, int attachment, int texture, int baseLayer, int numLayers, int texelWidth, int texelHeight);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfo(int target, int attachment, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfp(int target, int attachment, int textarget, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfq(int target, int attachment, int textarget, int texture, int level, int samples);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfr(int target, int attachment, int textarget, int texture, int level, int zoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfs(int target, int attachment, int texture, int level, int layer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gft(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfu(int n, IntPtr buffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfv(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfw(int n, IntPtr fences);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfx(int n, IntPtr framebuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gfy(int range);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gfz(int n, IntPtr monitors);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gga(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggb(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggc(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggd(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gge(int n, IntPtr renderbuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggf(int count, IntPtr samplers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggg(int n, IntPtr semaphores);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggh(int n, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggi(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggj(int n, IntPtr arrays);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggk(int program, int index, int bufSize, IntPtr length, IntPtr size, IntPtr type, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggl(int program, int index, int bufSize, IntPtr length, IntPtr size, IntPtr type, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggm(int program, int uniformBlockIndex, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggn(int program, int uniformBlockIndex, int bufSize, IntPtr length, IntPtr uniformBlockName);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggo(int program, int uniformCount, IntPtr uniformIndices, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggp(int program, int maxCount, IntPtr count, IntPtr shaders);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ggq(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggr(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggs(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggt(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggu(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggv(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggw(int bufSize, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ggx(int count, int bufSize, [ArrayParam] int[] sources, [ArrayParam] int[] types, [ArrayParam] int[] ids, [ArrayParam] int[] severities, [ArrayParam] int[] lengths, IntPtr messageLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ggy();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ggz(int fence, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gha(IntPtr queryId);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghb(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghc(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghd(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ghe(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ghf(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghg(int samples, int maxCount, IntPtr count, IntPtr shadingRates);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghh(int target, int attachment, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghi(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ghj(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ghk();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long ghl(int texture, int level, byte layered, int layer, int format);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghm(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghn(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gho(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghp(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghq(int pname, [ArrayParam] int[] data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghr(int target, int internalformat, int pname, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghs(int target, int internalformat, int samples, int pname, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ght(int memory, int pname, int first, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghu(int memoryObject, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghv(int pname, int index, IntPtr val);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghw(int queryId, IntPtr nextQueryId);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghx(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghy(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ghz(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gia(int identifier, int name, int bufSize, IntPtr length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gib(int type, int @object, int bufSize, IntPtr length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gic(IntPtr ptr, int bufSize, IntPtr length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gid(int path, IntPtr commands);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gie(int path, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gif(int path, IntPtr dashArray);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate float gig(int path, int startSegment, int numSegments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gih(int metricQueryMask, int firstPathName, int numPaths, int stride, IntPtr metrics);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gii(int metricQueryMask, int numPaths, int pathNameType, IntPtr paths, int pathBase, int stride, IntPtr metrics);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gij(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gik(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gil(int pathListMode, int numPaths, int pathNameType, IntPtr paths, int pathBase, float advanceScale, float kerningScale, int transformType, IntPtr returnedSpacing);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gim(int queryId, int counterId, int counterNameLength, IntPtr counterName, int counterDescLength, IntPtr counterDesc, IntPtr counterOffset, IntPtr counterDataSize, IntPtr counterTypeEnum, IntPtr counterDataTypeEnum, IntPtr rawCounterMaxValue);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gin(int monitor, int pname, int dataSize, IntPtr data, IntPtr bytesWritten);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gio(int group, int counter, int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gip(int group, IntPtr numCounters, IntPtr maxActiveCounters, int counterSize, IntPtr counters);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void giq(int group, int counter, int bufSize, IntPtr length, IntPtr counterString);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gir(IntPtr numGroups, int groupsSize, IntPtr groups);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gis(int group, int bufSize, IntPtr length, IntPtr groupString);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void git(int queryHandle, int flags, int dataSize, IntPtr data, IntPtr bytesWritten);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void giu(IntPtr queryName, IntPtr queryId);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void giv(int queryId, int queryNameLength, IntPtr queryName, IntPtr dataSize, IntPtr noCounters, IntPtr noInstances, IntPtr capsMask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void giw(int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gix(int program, int bufSize, IntPtr length, IntPtr binaryFormat, IntPtr binary);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void giy(int program, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void giz(int program, int programInterface, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gja(int program, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjb(int pipeline, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjc(int pipeline, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjd(int pipeline, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gje(int pipeline, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjf(int program, int programInterface, int index, int propCount, IntPtr props, int count, IntPtr length, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gjg(int program, int programInterface, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjh(int program, int programInterface, int index, int propCount, IntPtr props, int count, IntPtr length, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gji(int program, int programInterface, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjj(int program, int programInterface, int index, int bufSize, IntPtr length, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjk(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjl(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjm(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjn(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjo(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjp(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjq(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjr(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjs(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjt(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gju(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjv(int semaphore, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjw(int semaphore, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjx(int shader, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjy(int shader, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gjz(int shadertype, int precisiontype, IntPtr range, IntPtr precision);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gka(int shader, int bufSize, IntPtr length, IntPtr source);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkb(int viewport, int entry, IntPtr rate);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkc(int rate, int samples, int index, IntPtr location);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr gkd(int name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr gke(int name, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkf(IntPtr sync, int pname, int count, IntPtr length, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkg(int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkh(int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gki(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkj(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkk(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkl(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long gkm(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long gkn(int texture, int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gko(int program, int index, int bufSize, IntPtr length, IntPtr size, IntPtr type, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkp(int shader, int bufSize, IntPtr length, IntPtr source);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gkq(int program, IntPtr uniformBlockName);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkr(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gks(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkt(int program, int uniformCount, IntPtr uniformNames, IntPtr uniformIndices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gku(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gkv(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkw(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkx(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gky(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gkz(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gla(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glb(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glc(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gld(int index, int pname, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr gle(IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glf(int target, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glg(int memory, long size, int handleType, int fd);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glh(int memory, long size, int handleType, IntPtr handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gli(int memory, long size, int handleType, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glj(int semaphore, int handleType, int fd);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glk(int semaphore, int handleType, IntPtr handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gll(int semaphore, int handleType, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glm(int length, IntPtr marker);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gln(int resultPath, int pathA, int pathB, float weight);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glo(int target, int numAttachments, IntPtr attachments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void glp(int target, int numAttachments, IntPtr attachments, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glq(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glr(int cap);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gls(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glt(int fence);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glu(int framebuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glv(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glw(int memoryObject);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glx(int path);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gly(int path, int mask, float x, float y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte glz(int path, float x, float y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gma(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmb(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmc(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmd(int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gme(int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmf(int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmg(int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmh(int semaphore);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmi(int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmj(IntPtr sync);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmk(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gml(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmm(int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gmn(int array);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmo(int type, int @object, int length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmp(float width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmq(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmr(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gms(long handle, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmt(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmu(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr gmv(int target, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr gmw(int target, IntPtr offset, IntPtr length, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmx(int mode, double left, double right, double bottom, double top, double zNear, double zFar);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmy(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gmz(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gna(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnb(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnc(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnd(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gne(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnf(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gng(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnh(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gni(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnj(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnk(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnl(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnm(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnn(int mode, double left, double right, double bottom, double top, double zNear, double zFar);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gno(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnp(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnq(int mode, double angle, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnr(int mode, float angle, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gns(int mode, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnt(int mode, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnu(int mode, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnv(int mode, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnw(int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnx(int barriers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gny(int barriers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gnz(int memoryObject, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goa(float value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gob(int mode, IntPtr first, IntPtr count, int primcount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goc(int mode, IntPtr indirect, int drawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void god(int mode, IntPtr count, int type, IntPtr indices, int primcount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goe(int mode, int type, IntPtr indirect, int drawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gof(IntPtr indirect, IntPtr drawcount, int maxdrawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gog(IntPtr indirect, int drawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goh(int buffer, IntPtr offset, IntPtr size, IntPtr clientBuffer, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goi(int framebuffer, int start, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goj(int renderbuffer, int samples, int storageSamples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gok(int identifier, int name, int length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gol(IntPtr ptr, int length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gom(int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gon(int path, int numCommands, IntPtr commands, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goo(int path, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gop(int func);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goq(int path, int dashCount, IntPtr dashArray);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gor(int firstPathName, int fontTarget, IntPtr fontName, int fontStyle, int firstGlyphIndex, int numGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gos(int fontTarget, IntPtr fontName, int fontStyle, int pathParameterTemplate, float emScale, IntPtr baseAndCount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void got(int firstPathName, int fontTarget, IntPtr fontName, int fontStyle, int firstGlyph, int numGlyphs, int handleMissingGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gou(int firstPathName, int fontTarget, IntPtr fontName, int fontStyle, int numGlyphs, int type, IntPtr charcodes, int handleMissingGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int gov(int firstPathName, int fontTarget, IntPtr fontSize, IntPtr fontData, int faceIndex, int firstGlyphIndex, int numGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gow(int path, int pname, float value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gox(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goy(int path, int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void goz(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpa(float factor, float units);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpb(int func, int @ref, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpc(int path, int format, int length, IntPtr pathString);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpd(int path, int commandStart, int commandsToDelete, int numCommands, IntPtr commands, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpe(int path, int coordStart, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpf();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpg(int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gph(int path, int startSegment, int numSegments, float distance, IntPtr x, IntPtr y, IntPtr tangentX, IntPtr tangentY);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpi(int face, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpj(float factor, float units);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpk(float factor, float units, float clamp);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpl();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpm();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpn(float minX, float minY, float minZ, float minW, float maxX, float maxY, float maxZ, float maxW);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpo(int program, int binaryFormat, IntPtr binary, int length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpp(int program, int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpq(int program, int location, int genMode, int components, IntPtr coeffs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpr(int program, int location, float v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gps(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpt(int program, int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpu(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpv(int program, int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpw(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpx(int program, int location, float v0, float v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpy(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gpz(int program, int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqa(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqb(int program, int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqc(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqd(int program, int location, float v0, float v1, float v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqe(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqf(int program, int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqg(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqh(int program, int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqi(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqj(int program, int location, float v0, float v1, float v2, float v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqk(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gql(int program, int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqm(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqn(int program, int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqo(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqp(int program, int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqq(int program, int location, int count, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqr(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqs(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqt(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqu(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqv(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqw(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqx(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqy(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gqz(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gra(int source, int id, int length, IntPtr message);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grb(int length, IntPtr marker);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grc(int id, int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grd(int samples, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gre(int src);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grf(int src, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grg(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grh(int x, int y, int width, int height, int format, int type, int bufSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gri(int x, int y, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte grj(int memory, long key);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grk();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grl(int target, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grm(int target, int samples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grn(int target, int samples, int storageSamples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gro(int target, int samples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grp(int memory, int pname);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grq();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grr();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grs(float value, byte invert);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grt(int maskNumber, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gru(int sampler, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grv(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grw(int sampler, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grx(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gry(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void grz(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsa(int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsb(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsc(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsd(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gse(int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsf(int index, int left, int bottom, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsg(int index, int left, int bottom, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsh(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsi(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsj(int monitor, byte enable, int group, int numCounters, IntPtr counterList);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsk(int semaphore, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsl(int semaphore, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsm(int fence, int condition);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsn(int count, IntPtr shaders, int binaryFormat, IntPtr binary, int length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gso(int shader, int count, IntPtr @string, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsp(int combinerOp0, int combinerOp1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsq(int rate);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsr(byte synchronize);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gss(int viewport, int first, int count, IntPtr rates);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gst(int rate, int samples, IntPtr locations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsu(int order);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsv(int semaphore, int numBufferBarriers, IntPtr buffers, int numTextureBarriers, IntPtr textures, IntPtr dstLayouts);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsw(long vkFence);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsx(long vkSemaphore);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsy(int numPaths, int pathNameType, IntPtr paths, int pathBase, int fillMode, int mask, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gsz(int path, int fillMode, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gta(int func, int @ref, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtb(int face, int func, int @ref, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtc(int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtd(int face, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gte(int fail, int zfail, int zpass);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtf(int face, int sfail, int dpfail, int dppass);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtg(int numPaths, int pathNameType, IntPtr paths, int pathBase, int reference, int mask, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gth(int path, int reference, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gti(int numPaths, int pathNameType, IntPtr paths, int pathBase, int fillMode, int mask, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtj(int path, int fillMode, int mask, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtk(int numPaths, int pathNameType, IntPtr paths, int pathBase, int reference, int mask, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtl(int path, int reference, int mask, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtm(int xbits, int ybits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gtn(int fence);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gto(int target, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtp(int target, int internalformat, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtq(int target, int internalformat, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtr(int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gts(int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtt(int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtu(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtv(int target, int layer, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int memory, long offset, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtw(int target, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtx(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gty(int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gtz(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gua(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gub(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guc(int target, int levels, int internalformat, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gud(int target, int levels, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gue(int target, int samples, int internalformat, int width, int height, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guf(int target, int levels, int internalformat, int width, int height, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gug(int target, int samples, int internalformat, int width, int height, int depth, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guh(int target, int levels, int internalformat, int width, int height, IntPtr attrib_list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gui(int target, int levels, int internalformat, int width, int height, int depth, IntPtr attrib_list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guj(int target, int levels, int internalFormat, int width, int height, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guk(int target, int samples, int internalFormat, int width, int height, byte fixedSampleLocations, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gul(int target, int levels, int internalFormat, int width, int height, int depth, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gum(int target, int samples, int internalFormat, int width, int height, int depth, byte fixedSampleLocations, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gun(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guo(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gup(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guq(int texture, int target, int origtexture, int internalformat, int minlevel, int numlevels, int minlayer, int numlayers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gur(int texture, int target, int origtexture, int internalformat, int minlevel, int numlevels, int minlayer, int numlayers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gus(int program, int count, IntPtr varyings, int bufferMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gut(int resultPath, int srcPath, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guu(int location, float v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guv(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guw(int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gux(int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guy(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void guz(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gva(int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvb(int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvc(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvd(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gve(int location, float v0, float v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvf(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvg(int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvh(int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvi(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvj(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvk(int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvl(int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvm(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvn(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvo(int location, float v0, float v1, float v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvp(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvq(int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvr(int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvs(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvt(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvu(int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvv(int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvw(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvx(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvy(int location, float v0, float v1, float v2, float v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gvz(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwa(int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwb(int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwc(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwd(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwe(int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwf(int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwg(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwh(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwi(int program, int uniformBlockIndex, int uniformBlockBinding);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwj(int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwk(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwl(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwm(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwn(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwo(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwp(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwq(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwr(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gws(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwt(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte gwu(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwv(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gww(int pipeline, int stages, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwx(int pipeline, int stages, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwy(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gwz(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxa(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxb(int index, float x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxc(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxd(int index, float x, float y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxe(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxf(int index, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxg(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxh(int index, float x, float y, float z, float w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxi(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxj(int attribindex, int bindingindex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxk(int index, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxl(int attribindex, int size, int type, byte normalized, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxm(int index, int x, int y, int z, int w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxn(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxo(int index, int x, int y, int z, int w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxp(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxq(int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxr(int index, int size, int type, int stride, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxs(int index, int size, int type, byte normalized, int stride, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxt(int bindingindex, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxu(int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxv(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxw(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxx(int index, float x, float y, float w, float h);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxy(int index, float x, float y, float w, float h);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gxz(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gya(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gyb(int index, float xcoeff, float ycoeff);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gyc(int index, int swizzlex, int swizzley, int swizzlez, int swizzlew);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gyd(int semaphore, int numBufferBarriers, IntPtr buffers, int numTextureBarriers, IntPtr textures, IntPtr srcLayouts);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gye(IntPtr sync, int flags, long timeout);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gyf(long vkSemaphore);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gyg(int resultPath, int numPaths, IntPtr paths, IntPtr weights);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void gyh(int mode, int count, IntPtr box);
}
