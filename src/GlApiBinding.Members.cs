using System;
using System.Runtime.InteropServices;

internal sealed partial class GlApiBinding
{
	/// <summary>
	/// Log channel of the GL binding; set by the static constructor.
	/// </summary>
	private static readonly LogChannel api;

	public static LogChannel Api => api;

	private bool hasAmdFramebufferMultisampleAdvanced, hasAmdPerformanceMonitor, hasArbBaseInstance, hasArbBindlessTexture, hasArbBufferStorage, hasArbClEvent, hasArbClearBufferObject, hasArbClearTexture, hasArbClipControl, hasArbCompressedTexturePixelStorage, hasArbComputeShader, hasArbComputeVariableGroupSize, hasArbConditionalRenderInverted, hasArbCopyImage, hasArbCullDistance, hasArbDebugOutput,
		hasArbDirectStateAccess, hasArbEnhancedLayouts, hasArbEs31Compatibility, hasArbEs32Compatibility, hasArbEs3Compatibility, hasArbExplicitUniformLocation, hasArbFramebufferNoAttachments, hasArbGeometryShader4, hasArbGetTextureSubImage, hasArbGlSpirv, hasArbGpuShaderInt64, hasArbIndirectParameters, hasArbInternalformatQuery, hasArbInternalformatQuery2, hasArbInvalidateSubdata, hasArbMapBufferAlignment, hasArbMultiBind, hasArbMultiDrawIndirect,
		hasArbParallelShaderCompile, hasArbPipelineStatisticsQuery, hasArbPolygonOffsetClamp, hasArbProgramInterfaceQuery, hasArbQueryBufferObject, hasArbRobustness, hasArbSampleLocations, hasArbShaderAtomicCounters, hasArbShaderImageLoadStore, hasArbShaderStorageBufferObject, hasArbShadingLanguageInclude, hasArbSparseBuffer, hasArbSparseTexture, hasArbSpirvExtensions, hasArbStencilTexturing, hasArbTextureBarrier, hasArbTextureBufferObject, hasArbTextureBufferRange,
		hasArbTextureCompressionBptc, hasArbTextureFilterAnisotropic, hasArbTextureFilterMinmax, hasArbTextureGather, hasArbTextureMirrorClampToEdge, hasArbTextureStorage, hasArbTextureStorageMultisample, hasArbTextureView, hasArbTransformFeedbackInstanced, hasArbTransformFeedbackOverflowQuery, hasArbVertexAttribBinding, hasArbViewportArray, hasExtDebugLabel, hasExtDebugMarker, hasExtDirectStateAccess, hasExtEglImageStorage, hasExtPolygonOffsetClamp, hasExtRasterMultisample,
		hasExtSeparateShaderObjects, hasExtShaderFramebufferFetch, hasExtShaderFramebufferFetchNonCoherent, hasExtTextureCompressionS3tc, hasExtTextureFilterMinmax, hasExtTextureSRGB, hasExtTextureSRGBDecode, hasExtTextureSRGBR8, hasExtTextureSRGBRg8, hasExtTextureStorage, hasExtWindowRectangles, hasIntelBlackholeRender, hasIntelConservativeRasterization, hasIntelFramebufferCmaa, hasIntelPerformanceQuery, hasKhrBlendEquationAdvanced, hasKhrBlendEquationAdvancedCoherent, hasKhrContextFlushControl,
		hasKhrDebug, hasKhrNoError, hasKhrParallelShaderCompile, hasKhrRobustness, hasKhrShaderSubgroup, hasKhrTextureCompressionAstcHdr, hasKhrTextureCompressionAstcLdr, hasNvBindlessMultiDrawIndirect, hasNvBindlessMultiDrawIndirectCount, hasNvBindlessTexture, hasNvBlendEquationAdvanced, hasNvBlendEquationAdvancedCoherent, hasNvBlendMinmaxFactor, hasNvClipSpaceWScaling, hasNvCommandList, hasNvConservativeRaster, hasNvConservativeRasterDilate, hasNvConservativeRasterPreSnap,
		hasNvConservativeRasterPreSnapTriangles, hasNvDepthBufferFloat, hasNvDrawVulkanImage, hasNvFillRectangle, hasNvFragmentCoverageToColor, hasNvFramebufferMixedSamples, hasNvFramebufferMultisampleCoverage, hasNvGpuShader5, hasNvInternalformatSampleQuery, hasNvMemoryAttachment, hasNvMemoryObjectSparse, hasNvMeshShader, hasNvPathRendering, hasNvPathRenderingSharedEdge, hasNvPrimitiveShadingRate, hasNvRepresentativeFragmentTest, hasNvSampleLocations, hasNvScissorExclusive,
		hasNvShaderBufferLoad, hasNvShaderBufferStore, hasNvShaderSubgroupPartitioned, hasNvShaderThreadGroup, hasNvShadingRateImage, hasNvTextureBarrier, hasNvUniformBufferUnifiedMemory, hasNvVertexAttribInteger64bit, hasNvVertexBufferUnifiedMemory, hasNvViewportSwizzle, hasVersion42, hasVersion43, hasVersion44, hasVersion45, hasVersion46;

	private eea aegy;
	private eeb aegz;
	private eec aeha;
	private eed aehb;
	private eee aehc;
	private eef aehd;
	private eeg aehe;
	private eeh aehf;
	private eei aehg;
	private eej aehh;
	private eek aehi;
	private eel aehj;
	private eem aehk;
	private een aehl;
	private eeo aehm;
	private eep aehn;
	private eeq aeho;
	private eer aehp;
	private ees aehq;
	private eet aehr;
	private eeu aehs;
	private eev aeht;
	private eew aehu;
	private eex aehv;
	private eey aehw;
	private eez aehx;
	private efa aehy;
	private efb aehz;
	private efc aeia;
	private efd aeib;
	private efe aeic;
	private eff aeid;
	private efg aeie;
	private efh aeif;
	private efi aeig;
	private efj aeih;
	private efk aeii;
	private efl aeij;
	private efm aeik;
	private efn aeil;
	private efo aeim;
	private efp aein;
	private efq aeio;
	private efr aeip;
	private efs aeiq;
	private eft aeir;
	private efu aeis;
	private efv aeit;
	private efw aeiu;
	private efx aeiv;
	private efy aeiw;
	private efz aeix;
	private ega aeiy;
	private egb aeiz;
	private egc aeja;
	private egd aejb;
	private ege aejc;
	private egf aejd;
	private egg aeje;
	private egh aejf;
	private egi aejg;
	private egj aejh;
	private egk aeji;
	private egl aejj;
	private egm aejk;
	private egn aejl;
	private ego aejm;
	private egp aejn;
	private egq aejo;
	private egr aejp;
	private egs aejq;
	private egt aejr;
	private egu aejs;
	private egv aejt;
	private egw aeju;
	private egx aejv;
	private egy aejw;
	private egz aejx;
	private eha aejy;
	private ehb aejz;
	private ehc aeka;
	private ehd aekb;
	private ehe aekc;
	private ehf aekd;
	private ehg aeke;
	private ehh aekf;
	private ehi aekg;
	private ehj aekh;
	private ehk aeki;
	private ehl aekj;
	private ehm aekk;
	private ehn aekl;
	private eho aekm;
	private ehp aekn;
	private ehq aeko;
	private ehr aekp;
	private ehs aekq;
	private eht aekr;
	private ehu aeks;
	private ehv aekt;
	private ehw aeku;
	private ehx aekv;
	private ehy aekw;
	private ehz aekx;
	private eia aeky;
	private eib aekz;
	private eic aela;
	private eid aelb;
	private eie aelc;
	private eif aeld;
	private eig aele;
	private eih aelf;
	private eii aelg;
	private eij aelh;
	private eik aeli;
	private eil aelj;
	private eim aelk;
	private ein aell;
	private eio aelm;
	private eip aeln;
	private eiq aelo;
	private eir aelp;
	private eis aelq;
	private eit aelr;
	private eiu aels;
	private eiv aelt;
	private eiw aelu;
	private eix aelv;
	private eiy aelw;
	private eiz aelx;
	private eja aely;
	private ejb aelz;
	private ejc aema;
	private ejd aemb;
	private eje aemc;
	private ejf aemd;
	private ejg aeme;
	private ejh aemf;
	private eji aemg;
	private ejj aemh;
	private ejk aemi;
	private ejl aemj;
	private ejm aemk;
	private ejn aeml;
	private ejo aemm;
	private ejp aemn;
	private ejq aemo;
	private ejr aemp;
	private ejs aemq;
	private ejt aemr;
	private eju aems;
	private ejv aemt;
	private ejw aemu;
	private ejx aemv;
	private ejy aemw;
	private ejz aemx;
	private eka aemy;
	private ekb aemz;
	private ekc aena;
	private ekd aenb;
	private eke aenc;
	private ekf aend;
	private ekg aene;
	private ekh aenf;
	private eki aeng;
	private ekj aenh;
	private ekk aeni;
	private ekl aenj;
	private ekm aenk;
	private ekn aenl;
	private eko aenm;
	private ekp aenn;
	private ekq aeno;
	private ekr aenp;
	private eks aenq;
	private ekt aenr;
	private eku aens;
	private ekv aent;
	private ekw aenu;
	private ekx aenv;
	private eky aenw;
	private ekz aenx;
	private ela aeny;
	private elb aenz;
	private elc aeoa;
	private eld aeob;
	private ele aeoc;
	private elf aeod;
	private elg aeoe;
	private elh aeof;
	private eli aeog;
	private elj aeoh;
	private elk aeoi;
	private ell aeoj;
	private elm aeok;
	private eln aeol;
	private elo aeom;
	private elp aeon;
	private elq aeoo;
	private elr aeop;
	private els aeoq;
	private elt aeor;
	private elu aeos;
	private elv aeot;
	private elw aeou;
	private elx aeov;
	private ely aeow;
	private elz aeox;
	private ema aeoy;
	private emb aeoz;
	private emc aepa;
	private emd aepb;
	private eme aepc;
	private emf aepd;
	private emg aepe;
	private emh aepf;
	private emi aepg;
	private emj aeph;
	private emk aepi;
	private eml aepj;
	private emm aepk;
	private emn aepl;
	private emo aepm;
	private emp aepn;
	private emq aepo;
	private emr aepp;
	private ems aepq;
	private emt aepr;
	private emu aeps;
	private emv aept;
	private emw aepu;
	private emx aepv;
	private emy aepw;
	private emz aepx;
	private ena aepy;
	private enb aepz;
	private enc aeqa;
	private end aeqb;
	private ene aeqc;
	private enf aeqd;
	private eng aeqe;
	private enh aeqf;
	private eni aeqg;
	private enj aeqh;
	private enk aeqi;
	private enl aeqj;
	private enm aeqk;
	private enn aeql;
	private eno aeqm;
	private enp aeqn;
	private enq aeqo;
	private enr aeqp;
	private ens aeqq;
	private ent aeqr;
	private enu aeqs;
	private env aeqt;
	private enw aequ;
	private enx aeqv;
	private eny aeqw;
	private enz aeqx;
	private eoa aeqy;
	private eob aeqz;
	private eoc aera;
	private eod aerb;
	private eoe aerc;
	private eof aerd;
	private eog aere;
	private eoh aerf;
	private eoi aerg;
	private eoj aerh;
	private eok aeri;
	private eol aerj;
	private eom aerk;
	private eon aerl;
	private eoo aerm;
	private eop aern;
	private eoq aero;
	private eor aerp;
	private eos aerq;
	private eot aerr;
	private eou aers;
	private eov aert;
	private eow aeru;
	private eox aerv;
	private eoy aerw;
	private eoz aerx;
	private epa aery;
	private epb aerz;
	private epc aesa;
	private epd aesb;
	private epe aesc;
	private epf aesd;
	private epg aese;
	private eph aesf;
	private epi aesg;
	private epj aesh;
	private epk aesi;
	private epl aesj;
	private epm aesk;
	private epn aesl;
	private epo aesm;
	private epp aesn;
	private epq aeso;
	private epr aesp;
	private eps aesq;
	private ept aesr;
	private epu aess;
	private epv aest;
	private epw aesu;
	private epx aesv;
	private epy aesw;
	private epz aesx;
	private eqa aesy;
	private eqb aesz;
	private eqc aeta;
	private eqd aetb;
	private eqe aetc;
	private eqf aetd;
	private eqg aete;
	private eqh aetf;
	private eqi aetg;
	private eqj aeth;
	private eqk aeti;
	private eql aetj;
	private eqm aetk;
	private eqn aetl;
	private eqo aetm;
	private eqp aetn;
	private eqq aeto;
	private eqr aetp;
	private eqs aetq;
	private eqt aetr;
	private equ aets;
	private eqv aett;
	private eqw aetu;
	private eqx aetv;
	private eqy aetw;
	private eqz aetx;
	private era aety;
	private erb aetz;
	private erc aeua;
	private erd aeub;
	private ere aeuc;
	private erf aeud;
	private erg aeue;
	private erh aeuf;
	private eri aeug;
	private erj aeuh;
	private erk aeui;
	private erl aeuj;
	private erm aeuk;
	private ern aeul;
	private ero aeum;
	private erp aeun;
	private erq aeuo;
	private err aeup;
	private ers aeuq;
	private ert aeur;
	private eru aeus;
	private erv aeut;
	private erw aeuu;
	private erx aeuv;
	private ery aeuw;
	private erz aeux;
	private esa aeuy;
	private esb aeuz;
	private esc aeva;
	private esd aevb;
	private ese aevc;
	private esf aevd;
	private esg aeve;
	private esh aevf;
	private esi aevg;
	private esj aevh;
	private esk aevi;
	private esl aevj;
	private esm aevk;
	private esn aevl;
	private eso aevm;
	private esp aevn;
	private esq aevo;
	private esr aevp;
	private ess aevq;
	private est aevr;
	private esu aevs;
	private esv aevt;
	private esw aevu;
	private esx aevv;
	private esy aevw;
	private esz aevx;
	private eta aevy;
	private etb aevz;
	private etc aewa;
	private etd aewb;
	private ete aewc;
	private etf aewd;
	private etg aewe;
	private eth aewf;
	private eti aewg;
	private etj aewh;
	private etk aewi;
	private etl aewj;
	private etm aewk;
	private etn aewl;
	private eto aewm;
	private etp aewn;
	private etq aewo;
	private etr aewp;
	private ets aewq;
	private ett aewr;
	private etu aews;
	private etv aewt;
	private etw aewu;
	private etx aewv;
	private ety aeww;
	private etz aewx;
	private eua aewy;
	private eub aewz;
	private euc aexa;
	private eud aexb;
	private eue aexc;
	private euf aexd;
	private eug aexe;
	private euh aexf;
	private eui aexg;
	private euj aexh;
	private euk aexi;
	private eul aexj;
	private eum aexk;
	private eun aexl;
	private euo aexm;
	private eup aexn;
	private euq aexo;
	private eur aexp;
	private eus aexq;
	private eut aexr;
	private euu aexs;
	private euv aext;
	private euw aexu;
	private eux aexv;
	private euy aexw;
	private euz aexx;
	private eva aexy;
	private evb aexz;
	private evc aeya;
	private evd aeyb;
	private eve aeyc;
	private evf aeyd;
	private evg aeye;
	private evh aeyf;
	private evi aeyg;
	private evj aeyh;
	private evk aeyi;
	private evl aeyj;
	private evm aeyk;
	private evn aeyl;
	private evo aeym;
	private evp aeyn;
	private evq aeyo;
	private evr aeyp;
	private evs aeyq;
	private evt aeyr;
	private evu aeys;
	private evv aeyt;
	private evw aeyu;
	private evx aeyv;
	private evy aeyw;
	private evz aeyx;
	private ewa aeyy;
	private ewb aeyz;
	private ewc aeza;
	private ewd aezb;
	private ewe aezc;
	private ewf aezd;
	private ewg aeze;
	private ewh aezf;
	private ewi aezg;
	private ewj aezh;
	private ewk aezi;
	private ewl aezj;
	private ewm aezk;
	private ewn aezl;
	private ewo aezm;
	private ewp aezn;
	private ewq aezo;
	private ewr aezp;
	private ews aezq;
	private ewt aezr;
	private ewu aezs;
	private ewv aezt;
	private eww aezu;
	private ewx aezv;
	private ewy aezw;
	private ewz aezx;
	private exa aezy;
	private exb aezz;
	private exc afaa;
	private exd afab;
	private exe afac;
	private exf afad;
	private exg afae;
	private exh afaf;
	private exi afag;
	private exj afah;
	private exk afai;
	private exl afaj;
	private exm afak;
	private exn afal;
	private exo afam;
	private exp afan;
	private exq afao;
	private exr afap;
	private exs afaq;
	private ext afar;
	private exu afas;
	private exv afat;
	private exw afau;
	private exx afav;
	private exy afaw;
	private exz afax;
	private eya afay;
	private eyb afaz;
	private eyc afba;
	private eyd afbb;
	private eye afbc;
	private eyf afbd;
	private eyg afbe;
	private eyh afbf;
	private eyi afbg;
	private eyj afbh;
	private eyk afbi;
	private eyl afbj;
	private eym afbk;
	private eyn afbl;
	private eyo afbm;
	private eyp afbn;
	private eyq afbo;
	private eyr afbp;
	private eys afbq;
	private eyt afbr;
	private eyu afbs;
	private eyv afbt;
	private eyw afbu;
	private eyx afbv;
	private eyy afbw;
	private eyz afbx;
	private eza afby;
	private ezb afbz;
	private ezc afca;
	private ezd afcb;
	private eze afcc;
	private ezf afcd;
	private ezg afce;
	private ezh afcf;
	private ezi afcg;
	private ezj afch;
	private ezk afci;
	private ezl afcj;
	private ezm afck;
	private ezn afcl;
	private ezo afcm;
	private ezp afcn;
	private ezq afco;
	private ezr afcp;
	private ezs afcq;
	private ezt afcr;
	private ezu afcs;
	private ezv afct;
	private ezw afcu;
	private ezx afcv;
	private ezy afcw;
	private ezz afcx;
	private faa afcy;
	private fab afcz;
	private fac afda;
	private fad afdb;
	private fae afdc;
	private faf afdd;
	private fag afde;
	private fah afdf;
	private fai afdg;
	private faj afdh;
	private fak afdi;
	private fal afdj;
	private fam afdk;
	private fan afdl;
	private fao afdm;
	private fap afdn;
	private faq afdo;
	private far afdp;
	private fas afdq;
	private fat afdr;
	private fau afds;
	private fav afdt;
	private faw afdu;
	private fax afdv;
	private fay afdw;
	private faz afdx;
	private fba afdy;
	private fbb afdz;
	private fbc afea;
	private fbd afeb;
	private fbe afec;
	private fbf afed;
	private fbg afee;
	private fbh afef;
	private fbi afeg;
	private fbj afeh;
	private fbk afei;
	private fbl afej;
	private fbm afek;
	private fbn afel;
	private fbo afem;
	private fbp afen;
	private fbq afeo;
	private fbr afep;
	private fbs afeq;
	private fbt afer;
	private fbu afes;
	private fbv afet;
	private fbw afeu;
	private fbx afev;
	private fby afew;
	private fbz afex;
	private fca afey;
	private fcb afez;
	private fcc affa;
	private fcd affb;
	private fce affc;
	private fcf affd;
	private fcg affe;
	private fch afff;
	private fci affg;
	private fcj affh;
	private fck affi;
	private fcl affj;
	private fcm affk;
	private fcn affl;
	private fco affm;
	private fcp affn;
	private fcq affo;
	private fcr affp;
	private fcs affq;
	private fct affr;
	private fcu affs;
	private fcv afft;
	private fcw affu;
	private fcx affv;
	private fcy affw;
	private fcz affx;
	private fda affy;
	private fdb affz;
	private fdc afga;
	private fdd afgb;
	private fde afgc;
	private fdf afgd;
	private fdg afge;
	private fdh afgf;
	private fdi afgg;
	private fdj afgh;
	private fdk afgi;
	private fdl afgj;
	private fdm afgk;
	private fdn afgl;
	private fdo afgm;
	private fdp afgn;
	private fdq afgo;
	private fdr afgp;
	private fds afgq;
	private fdt afgr;
	private fdu afgs;
	private fdv afgt;
	private fdw afgu;
	private fdx afgv;
	private fdy afgw;
	private fdz afgx;
	private fea afgy;
	private feb afgz;
	private fec afha;
	private fed afhb;
	private fee afhc;
	private fef afhd;
	private feg afhe;
	private feh afhf;
	private fei afhg;
	private fej afhh;
	private fek afhi;
	private fel afhj;
	private fem afhk;
	private fen afhl;
	private feo afhm;
	private fep afhn;
	private feq afho;
	private fer afhp;
	private fes afhq;
	private fet afhr;
	private feu afhs;
	private fev afht;
	private few afhu;
	private fex afhv;
	private fey afhw;
	private fez afhx;
	private ffa afhy;
	private ffb afhz;
	private ffc afia;
	private ffd afib;
	private ffe afic;
	private fff afid;
	private ffg afie;
	private ffh afif;
	private ffi afig;
	private ffj afih;
	private ffk afii;
	private ffl afij;
	private ffm afik;
	private ffn afil;
	private ffo afim;
	private ffp afin;
	private ffq afio;
	private ffr afip;
	private ffs afiq;
	private fft afir;
	private ffu afis;
	private ffv afit;
	private ffw afiu;
	private ffx afiv;
	private ffy afiw;
	private ffz afix;
	private fga afiy;
	private fgb afiz;
	private fgc afja;
	private fgd afjb;
	private fge afjc;
	private fgf afjd;
	private fgg afje;
	private fgh afjf;
	private fgi afjg;
	private fgj afjh;
	private fgk afji;
	private fgl afjj;
	private fgm afjk;
	private fgn afjl;
	private fgo afjm;
	private fgp afjn;
	private fgq afjo;
	private fgr afjp;
	private fgs afjq;
	private fgt afjr;
	private fgu afjs;
	private fgv afjt;
	private fgw afju;
	private fgx afjv;
	private fgy afjw;
	private fgz afjx;
	private fha afjy;
	private fhb afjz;
	private fhc afka;
	private fhd afkb;
	private fhe afkc;
	private fhf afkd;
	private fhg afke;
	private fhh afkf;
	private fhi afkg;
	private fhj afkh;
	private fhk afki;
	private fhl afkj;
	private fhm afkk;
	private fhn afkl;
	private fho afkm;
	private fhp afkn;
	private fhq afko;
	private fhr afkp;
	private fhs afkq;
	private fht afkr;
	private fhu afks;
	private fhv afkt;
	private fhw afku;
	private fhx afkv;
	private fhy afkw;
	private fhz afkx;
	private fia afky;
	private fib afkz;
	private fic afla;
	private fid aflb;
	private fie aflc;
	private fif afld;
	private fig afle;
	private fih aflf;
	private fii aflg;
	private fij aflh;
	private fik afli;
	private fil aflj;
	private fim aflk;
	private fin afll;
	private fio aflm;
	private fip afln;
	private fiq aflo;
	private fir aflp;
	private fis aflq;
	private fit aflr;
	private fiu afls;
	private fiv aflt;
	private fiw aflu;
	private fix aflv;
	private fiy aflw;
	private fiz aflx;
	private fja afly;
	private fjb aflz;
	private fjc afma;
	private fjd afmb;
	private fje afmc;
	private fjf afmd;
	private fjg afme;
	private fjh afmf;
	private fji afmg;
	private fjj afmh;
	private fjk afmi;
	private fjl afmj;
	private fjm afmk;
	private fjn afml;
	private fjo afmm;
	private fjp afmn;
	private fjq afmo;
	private fjr afmp;
	private fjs afmq;
	private fjt afmr;
	private fju afms;
	private fjv afmt;
	private fjw afmu;
	private fjx afmv;
	private fjy afmw;
	private fjz afmx;
	private fka afmy;
	private fkb afmz;
	private fkc afna;
	private fkd afnb;
	private fke afnc;
	private fkf afnd;
	private fkg afne;
	private fkh afnf;
	private fki afng;
	private fkj afnh;
	private fkk afni;
	private fkl afnj;
	private fkm afnk;
	private fkn afnl;
	private fko afnm;
	private fkp afnn;
	private fkq afno;
	private fkr afnp;
	private fks afnq;
	private fkt afnr;
	private fku afns;
	private fkv afnt;
	private fkw afnu;
	private fkx afnv;
	private fky afnw;
	private fkz afnx;
	private fla afny;
	private flb afnz;
	private flc afoa;
	private fld afob;
	private fle afoc;
	private flf afod;
	private flg afoe;
	private flh afof;
	private fli afog;
	private flj afoh;
	private flk afoi;
	private fll afoj;
	private flm afok;
	private fln afol;
	private flo afom;
	private flp afon;
	private flq afoo;
	private flr afop;
	private fls afoq;
	private flt afor;
	private flu afos;
	private flv afot;
	private flw afou;
	private flx afov;
	private fly afow;
	private flz afox;
	private fma afoy;
	private fmb afoz;
	private fmc afpa;
	private fmd afpb;
	private fme afpc;
	private fmf afpd;
	private fmg afpe;
	private fmh afpf;
	private fmi afpg;
	private fmj afph;
	private fmk afpi;
	private fml afpj;
	private fmm afpk;
	private fmn afpl;
	private fmo afpm;
	private fmp afpn;
	private fmq afpo;
	private fmr afpp;
	private fms afpq;
	private fmt afpr;
	private fmu afps;
	private fmv afpt;
	private fmw afpu;
	private fmx afpv;
	private fmy afpw;
	private fmz afpx;
	private fna afpy;
	private fnb afpz;
	private fnc afqa;
	private fnd afqb;
	private fne afqc;
	private fnf afqd;
	private fng afqe;
	private fnh afqf;
	private fni afqg;
	private fnj afqh;
	private fnk afqi;
	private fnl afqj;
	private fnm afqk;
	private fnn afql;
	private fno afqm;
	private fnp afqn;
	private fnq afqo;
	private fnr afqp;
	private fns afqq;
	private fnt afqr;
	private fnu afqs;
	private fnv afqt;
	private fnw afqu;
	private fnx afqv;
	private fny afqw;
	private fnz afqx;
	private foa afqy;
	private fob afqz;
	private foc afra;
	private fod afrb;
	private foe afrc;
	private fof afrd;
	private fog afre;
	private foh afrf;
	private foi afrg;
	private foj afrh;
	private fok afri;
	private fol afrj;
	private fom afrk;
	private fon afrl;
	private foo afrm;
	private fop afrn;
	private foq afro;
	private fos afrp;
	private fot afrq;
	private fou afrr;
	private fov afrs;
	private fow afrt;
	private fox afru;
	private foy afrv;
	private foz afrw;
	private fpa afrx;
	private fpb afry;
	private fpc afrz;
	private fpd afsa;
	private fpe afsb;
	private fpf afsc;
	private fpg afsd;
	private fph afse;
	private fpi afsf;
	private fpj afsg;
	private fpk afsh;
	private fpl afsi;
	private fpm afsj;
	private fpn afsk;
	private fpo afsl;
	private fpp afsm;
	private fpq afsn;
	private fpr afso;
	private fps afsp;
	private fpt afsq;
	private fpu afsr;
	private fpv afss;
	private fpw afst;
	private fpx afsu;
	private fpy afsv;
	private fpz afsw;
	private fqa afsx;
	private fqb afsy;
	private fqc afsz;
	private fqd afta;
	private fqe aftb;
	private fqf aftc;
	private fqg aftd;
	private fqh afte;
	private fqi aftf;
	private fqj aftg;
	private fqk afth;
	private fql afti;
	private fqm aftj;
	private fqn aftk;
	private fqo aftl;
	private fqp aftm;
	private fqq aftn;
	private fqr afto;
	private fqs aftp;
	private fqt aftq;
	private fqu aftr;
	private fqv afts;
	private fqw aftt;
	private fqx aftu;
	private fqy aftv;
	private fqz aftw;
	private fra aftx;
	private frb afty;
	private frc aftz;
	private frd afua;
	private fre afub;
	private frf afuc;
	private frg afud;
	private frh afue;
	private fri afuf;
	private frj afug;
	private frk afuh;
	private frl afui;
	private frm afuj;
	private frn afuk;
	private fro aful;
	private frp afum;
	private frq afun;
	private frr afuo;
	private frs afup;
	private frt afuq;
	private fru afur;
	private frv afus;
	private frw afut;
	private frx afuu;
	private fry afuv;
	private frz afuw;
	private fsa afux;
	private fsb afuy;
	private fsc afuz;
	private fsd afva;
	private fse afvb;
	private fsf afvc;
	private fsg afvd;
	private fsh afve;
	private fsi afvf;
	private fsj afvg;
	private fsk afvh;
	private fsl afvi;
	private fsm afvj;
	private fsn afvk;
	private fso afvl;
	private fsp afvm;
	private fsq afvn;
	private fsr afvo;
	private fss afvp;
	private fst afvq;
	private fsu afvr;
	private fsv afvs;
	private fsw afvt;
	private fsx afvu;
	private fsy afvv;
	private fsz afvw;
	private fta afvx;
	private ftb afvy;
	private ftc afvz;
	private ftd afwa;
	private fte afwb;
	private ftf afwc;
	private ftg afwd;
	private fth afwe;
	private fti afwf;
	private ftj afwg;
	private ftk afwh;
	private ftl afwi;
	private ftm afwj;
	private ftn afwk;
	private fto afwl;
	private ftp afwm;
	private ftq afwn;
	private ftr afwo;
	private fts afwp;
	private ftt afwq;
	private ftu afwr;
	private ftv afws;
	private ftw afwt;
	private ftx afwu;
	private fty afwv;
	private ftz afww;
	private fua afwx;
	private fub afwy;
	private fuc afwz;
	private fud afxa;
	private fue afxb;
	private fuf afxc;
	private fug afxd;
	private fuh afxe;
	private fui afxf;
	private fuj afxg;
	private fuk afxh;
	private ful afxi;
	private fum afxj;
	private fun afxk;
	private fuo afxl;
	private fup afxm;
	private fuq afxn;
	private fur afxo;
	private fus afxp;
	private fut afxq;
	private fuu afxr;
	private fuv afxs;
	private fuw afxt;
	private fux afxu;
	private fuy afxv;
	private fuz afxw;
	private fva afxx;
	private fvb afxy;
	private fvc afxz;
	private fvd afya;
	private fve afyb;
	private fvf afyc;
	private fvg afyd;
	private fvh afye;
	private fvi afyf;
	private fvj afyg;
	private fvk afyh;
	private fvl afyi;
	private fvm afyj;
	private fvn afyk;
	private fvo afyl;
	private fvp afym;
	private fvq afyn;
	private fvr afyo;
	private fvs afyp;
	private fvt afyq;
	private fvu afyr;
	private fvv afys;
	private fvw afyt;
	private fvx afyu;
	private fvy afyv;
	private fvz afyw;
	private fwa afyx;
	private fwb afyy;
	private fwc afyz;
	private fwd afza;
	private fwe afzb;
	private fwf afzc;
	private fwg afzd;
	private fwh afze;
	private fwi afzf;
	private fwj afzg;
	private fwk afzh;
	private fwl afzi;
	private fwm afzj;
	private fwn afzk;
	private fwo afzl;
	private fwp afzm;
	private fwq afzn;
	private fwr afzo;
	private fws afzp;
	private fwt afzq;
	private fwu afzr;
	private fwv afzs;
	private fww afzt;
	private fwx afzu;
	private fwy afzv;
	private fwz afzw;
	private fxa afzx;
	private fxb afzy;
	private fxc afzz;
	private fxd agaa;
	private fxe agab;
	private fxf agac;
	private fxg agad;
	private fxh agae;
	private fxi agaf;
	private fxj agag;
	private fxk agah;
	private fxl agai;
	private fxm agaj;
	private fxn agak;
	private fxo agal;
	private fxp agam;
	private fxq agan;
	private fxr agao;
	private fxs agap;
	private fxt agaq;
	private fxu agar;
	private fxv agas;
	private fxw agat;
	private fxx agau;
	private fxy agav;
	private fxz agaw;
	private fya agax;
	private fyb agay;
	private fyc agaz;
	private fyd agba;
	private fye agbb;
	private fyf agbc;
	private fyg agbd;

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eea(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eeb(int pipeline, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eec(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eed();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eee(int program, int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eef(int id, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eeg(int monitor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eeh(int queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eei(int target, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eej(int target, int index, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eek(int primitiveMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eel(int program, int index, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eem(int target, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void een(int target, int index, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eeo(int target, int index, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eep(int target, int first, int count, IntPtr buffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eeq(int target, int first, int count, IntPtr buffers, IntPtr offsets, IntPtr sizes);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eer(int program, int color, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ees(int program, int colorNumber, int index, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eet(int target, int framebuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eeu(int unit, int texture, int level, byte layered, int layer, int access, int format);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eev(int first, int count, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eew(int texunit, int target, int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eex(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eey(int target, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eez(int unit, int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efa(int first, int count, IntPtr samplers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efb(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efc(int target, int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efd(int first, int count, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efe(int unit, int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eff(int target, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efg(int array);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efh(int bindingindex, int buffer, IntPtr offset, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efi(int first, int count, IntPtr buffers, IntPtr offsets, IntPtr strides);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efj();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efk();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efl(float red, float green, float blue, float alpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efm(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efn(int buf, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efo(int modeRGB, int modeAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efp(int buf, int modeRGB, int modeAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efq(int sfactor, int dfactor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efr(int buf, int src, int dst);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efs(int sfactorRGB, int dfactorRGB, int sfactorAlpha, int dfactorAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eft(int buf, int srcRGB, int dstRGB, int srcAlpha, int dstAlpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efu(int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efv(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, int mask, int filter);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efw(int readFramebuffer, int drawFramebuffer, int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, int mask, int filter);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efx(int pname, int index, long address, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efy(int target, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void efz(int target, IntPtr size, IntPtr data, int usage);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ega(int target, IntPtr offset, IntPtr size, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egb(int target, IntPtr offset, IntPtr size, int memory, long memOffset, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egc(int target, IntPtr size, IntPtr data, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egd(int target, IntPtr offset, IntPtr size, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ege(int list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int egf(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int egg(int framebuffer, int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int egh(int framebuffer, int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egi(int target, int clamp);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egj(int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egk(int target, int internalformat, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egl(int buffer, int drawbuffer, float depth, int stencil);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egm(int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egn(int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ego(int target, int internalformat, IntPtr offset, IntPtr size, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egp(int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egq(float red, float green, float blue, float alpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egr(double depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egs(double depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egt(float d);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egu(int buffer, int internalformat, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egv(int buffer, int internalformat, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egw(int buffer, int internalformat, IntPtr offset, IntPtr size, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egx(int buffer, int internalformat, IntPtr offset, IntPtr size, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egy(int framebuffer, int buffer, int drawbuffer, float depth, int stencil);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void egz(int framebuffer, int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eha(int framebuffer, int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehb(int framebuffer, int buffer, int drawbuffer, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehc(int s);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehd(int texture, int level, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehe(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehf(int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ehg(IntPtr sync, int flags, long timeout);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehh(int origin, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehi(int size, int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehj(byte red, byte green, byte blue, byte alpha);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehk(int index, byte r, byte g, byte b, byte a);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehl(int list, int segments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehm(int list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehn(int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eho(int shader, int count, IntPtr path, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehp(int texunit, int target, int level, int internalformat, int width, int border, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehq(int texunit, int target, int level, int internalformat, int width, int height, int border, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehr(int texunit, int target, int level, int internalformat, int width, int height, int depth, int border, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehs(int texunit, int target, int level, int xoffset, int width, int format, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eht(int texunit, int target, int level, int xoffset, int yoffset, int width, int height, int format, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehu(int texunit, int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehv(int target, int level, int internalformat, int width, int border, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehw(int target, int level, int internalformat, int width, int height, int border, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehx(int target, int level, int internalformat, int width, int height, int depth, int border, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehy(int target, int level, int xoffset, int width, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ehz(int target, int level, int xoffset, int yoffset, int width, int height, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eia(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eib(int texture, int target, int level, int internalformat, int width, int border, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eic(int texture, int target, int level, int internalformat, int width, int height, int border, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eid(int texture, int target, int level, int internalformat, int width, int height, int depth, int border, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eie(int texture, int level, int xoffset, int width, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eif(int texture, int target, int level, int xoffset, int width, int format, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eig(int texture, int level, int xoffset, int yoffset, int width, int height, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eih(int texture, int target, int level, int xoffset, int yoffset, int width, int height, int format, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eii(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int imageSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eij(int texture, int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int imageSize, IntPtr bits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eik(int pname, float value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eil(int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eim(int readTarget, int writeTarget, IntPtr readOffset, IntPtr writeOffset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ein(int srcName, int srcTarget, int srcLevel, int srcX, int srcY, int srcZ, int dstName, int dstTarget, int dstLevel, int dstX, int dstY, int dstZ, int srcWidth, int srcHeight, int srcDepth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eio(int texunit, int target, int level, int internalformat, int x, int y, int width, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eip(int texunit, int target, int level, int internalformat, int x, int y, int width, int height, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eiq(int texunit, int target, int level, int xoffset, int x, int y, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eir(int texunit, int target, int level, int xoffset, int yoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eis(int texunit, int target, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eit(int readBuffer, int writeBuffer, IntPtr readOffset, IntPtr writeOffset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eiu(int resultPath, int srcPath);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eiv(int target, int level, int internalformat, int x, int y, int width, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eiw(int target, int level, int internalformat, int x, int y, int width, int height, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eix(int target, int level, int xoffset, int x, int y, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eiy(int target, int level, int xoffset, int yoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eiz(int target, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eja(int texture, int target, int level, int internalformat, int x, int y, int width, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejb(int texture, int target, int level, int internalformat, int x, int y, int width, int height, int border);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejc(int texture, int level, int xoffset, int x, int y, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejd(int texture, int target, int level, int xoffset, int x, int y, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eje(int texture, int level, int xoffset, int yoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejf(int texture, int target, int level, int xoffset, int yoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejg(int texture, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejh(int texture, int target, int level, int xoffset, int yoffset, int zoffset, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eji(int components);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejj(int n, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejk(int numPaths, int pathNameType, IntPtr paths, int pathBase, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejl(int path, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejm(int numPaths, int pathNameType, IntPtr paths, int pathBase, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejn(int path, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejo(int n, IntPtr buffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejp(int n, IntPtr lists);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejq(int n, IntPtr framebuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejr(int queryId, IntPtr queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ejs();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejt(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eju(int target, int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejv(int n, IntPtr renderbuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ejw(int n, IntPtr samplers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ejx(int type);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ejy(int type, IntPtr @string);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ejz(int type, int count, IntPtr strings);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eka(int n, IntPtr states);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr ekb(IntPtr context, IntPtr @event, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekc(int target, int n, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekd(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eke(int n, IntPtr arrays);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekf(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekg(IntPtr callback, IntPtr userParam);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekh(int source, int type, int severity, int count, IntPtr ids, byte enabled);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eki(int source, int type, int id, int severity, int length, IntPtr buf);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekj(int n, IntPtr buffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekk(int n, IntPtr lists);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekl(int n, IntPtr framebuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekm(int namelen, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekn(int path, int range);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eko(int n, IntPtr monitors);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekp(int queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekq(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekr(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eks(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekt(int n, IntPtr renderbuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eku(int count, IntPtr samplers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekv(int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekw(int n, IntPtr states);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekx(IntPtr sync);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eky(int n, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ekz(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ela(int n, IntPtr arrays);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elb(double zmin, double zmax);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elc(int func);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eld(byte flag);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ele(double n, double f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elf(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elg(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elh(double zNear, double zFar);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eli(float n, float f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elj(int index, double n, double f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elk(int index, double n, double f);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ell(int program, int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elm(int cap);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eln(int array, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elo(int array, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elp(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elq(int vaobj, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elr(int vaobj, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void els(int vaobj, int array);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elt(int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elu(int num_groups_x, int num_groups_y, int num_groups_z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elv(int num_groups_x, int num_groups_y, int num_groups_z, int group_size_x, int group_size_y, int group_size_z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elw(IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elx(int mode, int first, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ely(int mode, IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void elz(int mode, int first, int count, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ema(int mode, int first, int count, int instancecount, int baseinstance);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emb(int buf);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emc(int n, IntPtr bufs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emd(int primitiveMode, IntPtr indirects, IntPtr sizes, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eme(int primitiveMode, int buffer, IntPtr indirects, IntPtr sizes, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emf(IntPtr indirects, IntPtr sizes, IntPtr states, IntPtr fbos, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emg(int buffer, IntPtr indirects, IntPtr sizes, IntPtr states, IntPtr fbos, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emh(int mode, int count, int type, IntPtr indices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emi(int mode, int count, int type, IntPtr indices, int basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emj(int mode, int type, IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emk(int mode, int count, int type, IntPtr indices, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eml(int mode, int count, int type, IntPtr indices, int instancecount, int baseinstance);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emm(int mode, int count, int type, IntPtr indices, int instancecount, int basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emn(int mode, int count, int type, IntPtr indices, int instancecount, int basevertex, int baseinstance);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emo(IntPtr indirect);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emp(int first, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emq(int mode, int start, int end, int count, int type, IntPtr indices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emr(int mode, int start, int end, int count, int type, IntPtr indices, int basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ems(int mode, int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emt(int mode, int id, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emu(int mode, int id, int stream);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emv(int mode, int id, int stream, int instancecount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emw(long vkImage, int sampler, float x0, float y0, float x1, float y1, float z, float s0, float t0, float s1, float t1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emx(int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emy(int target, IntPtr image, IntPtr attrib_list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void emz(int texture, IntPtr image, IntPtr attrib_list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ena(int cap);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enb(int array, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enc(int array, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void end(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ene(int vaobj, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enf(int vaobj, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eng(int vaobj, int array);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enh(int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eni();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enj(int monitor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enk(int queryHandle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enl(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enm(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enn();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eno();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr enp(int condition, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enq();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enr();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ens(int target, IntPtr offset, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ent(int buffer, IntPtr offset, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enu(int buffer, IntPtr offset, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void env(int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enw(int color);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enx(int framebuffer, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eny(int framebuffer, int n, IntPtr bufs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void enz();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoa(int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eob(int framebuffer, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoc(int target, int attachment, int renderbuffertarget, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eod(int target, int start, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoe(int target, int start, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eof(int target, int attachment, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eog(int target, int attachment, int textarget, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoh(int target, int attachment, int textarget, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoi(int target, int attachment, int textarget, int texture, int level, int zoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoj(int target, int attachment, int texture, int level, int face);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eok(int target, int attachment, int texture, int level, int layer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eol(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eom(int n, IntPtr buffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eon(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoo(int texunit, int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eop(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoq(int texture, int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eor(int n, IntPtr framebuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eos(int range);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eot(int n, IntPtr monitors);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eou(int n, IntPtr pipelines);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eov(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eow(int n, IntPtr renderbuffers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eox(int count, IntPtr samplers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoy(int n, IntPtr textures);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eoz(int n, IntPtr ids);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epa(int n, IntPtr arrays);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epb(int program, int bufferIndex, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epc(int program, int index, int bufSize, IntPtr length, IntPtr size, IntPtr type, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epd(int program, int shadertype, int index, int bufSize, IntPtr length, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epe(int program, int shadertype, int index, int pname, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epf(int program, int shadertype, int index, int bufSize, IntPtr length, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epg(int program, int index, int bufSize, IntPtr length, IntPtr size, IntPtr type, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eph(int program, int uniformBlockIndex, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epi(int program, int uniformBlockIndex, int bufSize, IntPtr length, IntPtr uniformBlockName);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epj(int program, int uniformIndex, int bufSize, IntPtr length, IntPtr uniformName);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epk(int program, int uniformCount, IntPtr uniformIndices, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epl(int program, int maxCount, IntPtr count, IntPtr shaders);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int epm(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epn(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epo(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epp(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epq(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epr(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eps(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ept(int target, IntPtr offset, IntPtr size, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int epu(int tokenID, int size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epv(int texunit, int target, int lod, IntPtr img);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epw(int target, int level, IntPtr img);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epx(int texture, int level, int bufSize, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epy(int texture, int target, int lod, IntPtr img);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void epz(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int bufSize, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqa(int bufSize, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eqb(int count, int bufSize, [ArrayParam] int[] sources, [ArrayParam] int[] types, [ArrayParam] int[] ids, [ArrayParam] int[] severities, [ArrayParam] int[] lengths, IntPtr messageLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqc(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqd(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eqe();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqf(IntPtr queryId);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqg(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqh(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eqi(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eqj(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqk(int target, int attachment, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eql(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqm(int framebuffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eqn();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eqo();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long eqp(int texture, int level, byte layered, int layer, int format);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long eqq(int texture, int level, byte layered, int layer, int format);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqr(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqs(int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqt(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void equ(int value, int index, IntPtr result);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqv(int value, IntPtr result);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqw(int pname, [ArrayParam] int[] data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqx(int target, int internalformat, int pname, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqy(int target, int internalformat, int pname, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eqz(int target, int internalformat, int samples, int pname, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void era(int memory, int pname, int first, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erb(int pname, int index, IntPtr val);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erc(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erd(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ere(int texunit, int coord, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erf(int texunit, int coord, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erg(int texunit, int coord, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erh(int texunit, int target, int level, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eri(int texunit, int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erj(int texunit, int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erk(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erl(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erm(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ern(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ero(int buffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erp(int buffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erq(int buffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void err(int buffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ers(int buffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ert(int buffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eru(int buffer, IntPtr offset, IntPtr size, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erv(int buffer, IntPtr offset, IntPtr size, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erw(int framebuffer, int attachment, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erx(int framebuffer, int attachment, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ery(int framebuffer, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void erz(int framebuffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esa(int program, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esb(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esc(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esd(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ese(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esf(int program, int target, int pname, IntPtr @string);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esg(int renderbuffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esh(int renderbuffer, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esi(int namelen, IntPtr name, int bufSize, IntPtr stringlen, IntPtr @string);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esj(int namelen, IntPtr name, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esk(int target, int lod, int bufSize, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esl(int target, int lod, int bufSize, IntPtr img);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esm(int queryId, IntPtr nextQueryId);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esn(int target, int level, int format, int type, int bufSize, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eso(int target, int level, int format, int type, int bufSize, IntPtr img);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esp(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esq(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esr(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ess(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void est(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esu(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esv(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esw(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esx(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esy(int program, int location, int bufSize, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void esz(int identifier, int name, int bufSize, IntPtr length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eta(int type, int @object, int bufSize, IntPtr length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etb(IntPtr ptr, int bufSize, IntPtr length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etc(int path, IntPtr commands);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etd(int path, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ete(int path, IntPtr dashArray);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate float etf(int path, int startSegment, int numSegments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etg(int metricQueryMask, int firstPathName, int numPaths, int stride, IntPtr metrics);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eth(int metricQueryMask, int numPaths, int pathNameType, IntPtr paths, int pathBase, int stride, IntPtr metrics);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eti(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etj(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etk(int pathListMode, int numPaths, int pathNameType, IntPtr paths, int pathBase, float advanceScale, float kerningScale, int transformType, IntPtr returnedSpacing);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etl(int queryId, int counterId, int counterNameLength, IntPtr counterName, int counterDescLength, IntPtr counterDesc, IntPtr counterOffset, IntPtr counterDataSize, IntPtr counterTypeEnum, IntPtr counterDataTypeEnum, IntPtr rawCounterMaxValue);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etm(int monitor, int pname, int dataSize, IntPtr data, IntPtr bytesWritten);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etn(int group, int counter, int pname, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eto(int group, IntPtr numCounters, IntPtr maxActiveCounters, int counterSize, IntPtr counters);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etp(int group, int counter, int bufSize, IntPtr length, IntPtr counterString);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etq(IntPtr numGroups, int groupsSize, IntPtr groups);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etr(int group, int bufSize, IntPtr length, IntPtr groupString);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ets(int queryHandle, int flags, int dataSize, IntPtr data, IntPtr bytesWritten);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ett(IntPtr queryName, IntPtr queryId);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etu(int queryId, int queryNameLength, IntPtr queryName, IntPtr dataSize, IntPtr noCounters, IntPtr noInstances, IntPtr capsMask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etv(int pname, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etw(int target, int index, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etx(int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ety(int program, int bufSize, IntPtr length, IntPtr binaryFormat, IntPtr binary);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void etz(int program, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eua(int program, int programInterface, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eub(int program, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euc(int pipeline, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eud(int pipeline, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eue(int program, int programInterface, int index, int propCount, IntPtr props, int count, IntPtr length, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int euf(int program, int programInterface, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eug(int program, int programInterface, int index, int propCount, IntPtr props, int count, IntPtr length, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int euh(int program, int programInterface, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int eui(int program, int programInterface, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euj(int program, int programInterface, int index, int bufSize, IntPtr length, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euk(int program, int shadertype, int pname, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eul(int id, int buffer, int pname, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eum(int id, int buffer, int pname, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eun(int id, int buffer, int pname, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euo(int id, int buffer, int pname, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eup(int target, int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euq(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eur(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eus(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eut(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euu(int id, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euv(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euw(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eux(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euy(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void euz(int sampler, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eva(int shader, int bufSize, IntPtr length, IntPtr infoLog);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evb(int shader, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evc(int shadertype, int precisiontype, IntPtr range, IntPtr precision);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evd(int shader, int bufSize, IntPtr length, IntPtr source);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eve(int viewport, int entry, IntPtr rate);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evf(int rate, int samples, int index, IntPtr location);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate short evg(int shadertype);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr evh(int name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr evi(int name, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int evj(int program, int shadertype, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int evk(int program, int shadertype, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evl(IntPtr sync, int pname, int count, IntPtr length, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evm(int target, int level, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evn(int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evo(int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evp(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evq(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evr(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evs(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long evt(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long evu(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evv(int texture, int level, int format, int type, int bufSize, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evw(int texture, int target, int level, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evx(int texture, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evy(int texture, int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void evz(int texture, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewa(int texture, int target, int level, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewb(int texture, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewc(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewd(int texture, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewe(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewf(int texture, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewg(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewh(int texture, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewi(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long ewj(int texture, int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate long ewk(int texture, int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewl(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, int bufSize, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewm(int xfb, int pname, int index, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewn(int xfb, int pname, int index, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewo(int xfb, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewp(int program, int index, int bufSize, IntPtr length, IntPtr size, IntPtr type, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ewq(int program, IntPtr uniformBlockName);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewr(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ews(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewt(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewu(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewv(int program, int uniformCount, IntPtr uniformNames, IntPtr uniformIndices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eww(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int ewx(int program, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewy(int shadertype, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ewz(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exa(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exb(int program, int location, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exc(int vaobj, int index, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exd(int vaobj, int index, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exe(int vaobj, int index, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exf(int vaobj, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exg(int vaobj, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exh(int vaobj, int index, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exi(int vaobj, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exj(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exk(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exl(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exm(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exn(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exo(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exp(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exq(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exr(int index, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exs(int index, int pname, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr ext(IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exu(int target, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exv(int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exw(int length, IntPtr marker);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exx(int resultPath, int pathA, int pathB, float weight);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exy(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void exz(int buffer, IntPtr offset, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eya(int target, int numAttachments, IntPtr attachments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eyb(int framebuffer, int numAttachments, IntPtr attachments);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eyc(int framebuffer, int numAttachments, IntPtr attachments, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eyd(int target, int numAttachments, IntPtr attachments, int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eye(int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void eyf(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyg(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyh(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyi(int list);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyj(int cap);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyk(int target, int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyl(int framebuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eym(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyn(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyo(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyp(int namelen, IntPtr name);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyq(int path);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyr(int path, int mask, float x, float y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eys(int path, float x, float y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyt(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyu(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyv(int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyw(int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyx(int sampler);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyy(int shader);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eyz(int state);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eza(IntPtr sync);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte ezb(int texture);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte ezc(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte ezd(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte eze(int id);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte ezf(int array);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezg(int type, int @object, int length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezh(float width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezi(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezj(int list, int segment, IntPtr indirects, IntPtr sizes, IntPtr states, IntPtr fbos, int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezk(int opcode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezl(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezm(int target, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezn(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezo(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezp(long handle, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezq(long handle, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezr(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezs(int buffer, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezt(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezu(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezv(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ezw(long handle);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr ezx(int target, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr ezy(int target, IntPtr offset, IntPtr length, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr ezz(int buffer, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr faa(int buffer, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr fab(int buffer, IntPtr offset, IntPtr length, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate IntPtr fac(int buffer, IntPtr offset, IntPtr length, int access);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fad(int mode, double left, double right, double bottom, double top, double zNear, double zFar);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fae(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void faf(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fag(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fah(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fai(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void faj(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fak(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fal(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fam(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fan(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fao(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fap(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void faq(int matrixMode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void far(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fas(int mode, IntPtr m);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fat(int mode, double left, double right, double bottom, double top, double zNear, double zFar);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fau(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fav(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void faw(int mode, double angle, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fax(int mode, float angle, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fay(int mode, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void faz(int mode, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fba(int mode, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbb(int mode, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbc(int count);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbd(int barriers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbe(int barriers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbf(float value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbg(int mode, IntPtr first, IntPtr count, int drawcount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbh(int mode, IntPtr indirect, int drawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbi(int mode, IntPtr indirect, int drawCount, int maxDrawCount, int stride, int vertexBufferCount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbj(int mode, IntPtr indirect, int drawCount, int stride, int vertexBufferCount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbk(int mode, IntPtr indirect, IntPtr drawcount, int maxdrawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbl(int mode, IntPtr count, int type, IntPtr indices, int drawcount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbm(int mode, IntPtr count, int type, IntPtr indices, int drawcount, IntPtr basevertex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbn(int mode, int type, IntPtr indirect, int drawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbo(int mode, int type, IntPtr indirect, int drawCount, int maxDrawCount, int stride, int vertexBufferCount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbp(int mode, int type, IntPtr indirect, int drawCount, int stride, int vertexBufferCount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbq(int mode, int type, IntPtr indirect, IntPtr drawcount, int maxdrawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbr(IntPtr indirect, IntPtr drawcount, int maxdrawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbs(IntPtr indirect, int drawcount, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbt(int texunit, int target, int internalformat, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbu(int texunit, int size, int type, int stride, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbv(int texunit, int target, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbw(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbx(int texunit, int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fby(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fbz(int texunit, int coord, int pname, double param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fca(int texunit, int coord, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcb(int texunit, int coord, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcc(int texunit, int coord, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcd(int texunit, int coord, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fce(int texunit, int coord, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcf(int texunit, int target, int level, int internalformat, int width, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcg(int texunit, int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fch(int texunit, int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fci(int texunit, int target, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcj(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fck(int texunit, int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcl(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcm(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcn(int texunit, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fco(int texunit, int target, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcp(int texunit, int target, int level, int xoffset, int width, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcq(int texunit, int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcr(int texunit, int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcs(int buffer, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fct(int buffer, IntPtr size, IntPtr data, int usage);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcu(int buffer, IntPtr size, IntPtr data, int usage);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcv(int buffer, IntPtr offset, IntPtr size, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcw(int buffer, IntPtr offset, IntPtr size, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcx(int buffer, IntPtr offset, IntPtr size, int memory, long memOffset, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcy(int buffer, IntPtr size, IntPtr data, int flags);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fcz(int buffer, IntPtr offset, IntPtr size, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fda(int readBuffer, int writeBuffer, IntPtr readOffset, IntPtr writeOffset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdb(int framebuffer, int buf);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdc(int framebuffer, int n, IntPtr bufs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdd(int framebuffer, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fde(int framebuffer, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdf(int framebuffer, int src);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdg(int framebuffer, int attachment, int renderbuffertarget, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdh(int framebuffer, int attachment, int renderbuffertarget, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdi(int framebuffer, int start, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdj(int framebuffer, int start, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdk(int framebuffer, int attachment, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdl(int framebuffer, int attachment, int textarget, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdm(int framebuffer, int attachment, int textarget, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdn(int framebuffer, int attachment, int textarget, int texture, int level, int zoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdo(int framebuffer, int attachment, int texture, int level);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdp(int framebuffer, int attachment, int texture, int level, int face);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdq(int framebuffer, int attachment, int texture, int level, int layer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdr(int framebuffer, int attachment, int texture, int level, int layer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fds(int program, int target, int index, double x, double y, double z, double w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdt(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdu(int program, int target, int index, float x, float y, float z, float w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdv(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdw(int program, int target, int index, int x, int y, int z, int w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdx(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdy(int program, int target, int index, int x, int y, int z, int w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fdz(int program, int target, int index, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fea(int program, int target, int index, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void feb(int program, int target, int index, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fec(int program, int target, int index, int count, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fed(int program, int target, int format, int len, IntPtr @string);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fee(int renderbuffer, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fef(int renderbuffer, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void feg(int renderbuffer, int samples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void feh(int renderbuffer, int samples, int storageSamples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fei(int renderbuffer, int coverageSamples, int colorSamples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fej(int renderbuffer, int samples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fek(int type, int namelen, IntPtr name, int stringlen, IntPtr @string);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fel(int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fem(int identifier, int name, int length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fen(IntPtr ptr, int length, IntPtr label);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void feo(int pname, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fep(int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void feq(int path, int numCommands, IntPtr commands, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fer(int path, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fes(int func);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fet(int path, int dashCount, IntPtr dashArray);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int feu(int firstPathName, int fontTarget, IntPtr fontName, int fontStyle, int firstGlyphIndex, int numGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int fev(int fontTarget, IntPtr fontName, int fontStyle, int pathParameterTemplate, float emScale, IntPtr baseAndCount);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void few(int firstPathName, int fontTarget, IntPtr fontName, int fontStyle, int firstGlyph, int numGlyphs, int handleMissingGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fex(int firstPathName, int fontTarget, IntPtr fontName, int fontStyle, int numGlyphs, int type, IntPtr charcodes, int handleMissingGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate int fey(int firstPathName, int fontTarget, IntPtr fontSize, IntPtr fontData, int faceIndex, int firstGlyphIndex, int numGlyphs, int pathParameterTemplate, float emScale);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fez(int path, int pname, float value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffa(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffb(int path, int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffc(int path, int pname, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffd(float factor, float units);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffe(int func, int @ref, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fff(int path, int format, int length, IntPtr pathString);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffg(int path, int commandStart, int commandsToDelete, int numCommands, IntPtr commands, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffh(int path, int coordStart, int numCoords, int coordType, IntPtr coords);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffi();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffj(int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffk(int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte ffl(int path, int startSegment, int numSegments, float distance, IntPtr x, IntPtr y, IntPtr tangentX, IntPtr tangentY);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffm(int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffn(int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffo(int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffp(int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffq(float size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffr(int face, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffs(float factor, float units);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fft(float factor, float units, float clamp);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffu();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffv();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffw(float minX, float minY, float minZ, float minW, float maxX, float maxY, float maxZ, float maxW);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffx(int index);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffy(int program, int binaryFormat, IntPtr binary, int length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ffz(int program, int pname, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fga(int program, int location, int genMode, int components, IntPtr coeffs);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgb(int program, int location, double v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgc(int program, int location, double x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgd(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fge(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgf(int program, int location, float v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgg(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgh(int program, int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgi(int program, int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgj(int program, int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgk(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgl(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgm(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgn(int program, int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgo(int program, int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgp(int program, int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgq(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgr(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgs(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgt(int program, int location, double v0, double v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgu(int program, int location, double x, double y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgv(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgw(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgx(int program, int location, float v0, float v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgy(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fgz(int program, int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fha(int program, int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhb(int program, int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhc(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhd(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhe(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhf(int program, int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhg(int program, int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhh(int program, int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhi(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhj(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhk(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhl(int program, int location, double v0, double v1, double v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhm(int program, int location, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhn(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fho(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhp(int program, int location, float v0, float v1, float v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhq(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhr(int program, int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhs(int program, int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fht(int program, int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhu(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhv(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhw(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhx(int program, int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhy(int program, int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fhz(int program, int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fia(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fib(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fic(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fid(int program, int location, double v0, double v1, double v2, double v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fie(int program, int location, double x, double y, double z, double w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fif(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fig(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fih(int program, int location, float v0, float v1, float v2, float v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fii(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fij(int program, int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fik(int program, int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fil(int program, int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fim(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fin(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fio(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fip(int program, int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fiq(int program, int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fir(int program, int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fis(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fit(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fiu(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fiv(int program, int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fiw(int program, int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fix(int program, int location, int count, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fiy(int program, int location, int count, IntPtr values);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fiz(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fja(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjb(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjc(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjd(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fje(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjf(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjg(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjh(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fji(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjj(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjk(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjl(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjm(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjn(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjo(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjp(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjq(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjr(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjs(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjt(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fju(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjv(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjw(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjx(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjy(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fjz(int program, int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fka(int program, int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkb(int program, int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkc(int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkd(int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fke(int source, int id, int length, IntPtr message);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkf(int length, IntPtr marker);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkg(int id, int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkh(int samples, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fki(int src);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkj(int x, int y, int width, int height, int format, int type, int bufSize, IntPtr data);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkk(int x, int y, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkl();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkm(int target, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkn(int target, int samples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fko(int target, int samples, int storageSamples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkp(int target, int coverageSamples, int colorSamples, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkq(int memory, int pname);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkr();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fks();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkt(float value, byte invert);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fku(int maskNumber, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkv(int sampler, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkw(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkx(int sampler, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fky(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fkz(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fla(int sampler, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flb(int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flc(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fld(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fle(int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flf(int index, int left, int bottom, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flg(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flh(int size, int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fli(int monitor, byte enable, int group, int numCounters, IntPtr counterList);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flj(int count, IntPtr shaders, int binaryFormat, IntPtr binary, int length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flk(int shader, int count, IntPtr @string, IntPtr length);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fll(int program, int storageBlockIndex, int storageBlockBinding);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flm(byte synchronize);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fln(int viewport, int first, int count, IntPtr rates);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flo(int rate, int samples, IntPtr locations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flp(int order);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flq(long vkFence);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flr(long vkSemaphore);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fls(int shader, IntPtr pEntryPoint, int numSpecializationConstants, IntPtr pConstantIndex, IntPtr pConstantValue);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flt(int state, int mode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flu(int numPaths, int pathNameType, IntPtr paths, int pathBase, int fillMode, int mask, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flv(int path, int fillMode, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flw(int func, int @ref, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flx(int face, int func, int @ref, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fly(int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void flz(int face, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fma(int fail, int zfail, int zpass);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmb(int face, int sfail, int dpfail, int dppass);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmc(int numPaths, int pathNameType, IntPtr paths, int pathBase, int reference, int mask, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmd(int path, int reference, int mask);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fme(int numPaths, int pathNameType, IntPtr paths, int pathBase, int fillMode, int mask, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmf(int path, int fillMode, int mask, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmg(int numPaths, int pathNameType, IntPtr paths, int pathBase, int reference, int mask, int coverMode, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmh(int path, int reference, int mask, int coverMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmi(int xbits, int ybits);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmj(int target, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmk(int target, int internalformat, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fml(int target, int internalformat, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmm(int size, int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmn(int target, int level, int internalformat, int width, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmo(int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmp(int target, int samples, int internalformat, int width, int height, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmq(int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmr(int target, int samples, int internalformat, int width, int height, int depth, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fms(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmt(int target, int layer, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int memory, long offset, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmu(int target, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmv(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmw(int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmx(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmy(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fmz(int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fna(int target, int levels, int internalformat, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnb(int target, int levels, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnc(int target, int samples, int internalformat, int width, int height, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnd(int target, int levels, int internalformat, int width, int height, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fne(int target, int samples, int internalformat, int width, int height, int depth, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnf(int target, int level, int xoffset, int width, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fng(int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnh(int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fni(int texture, int memory, long offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnj();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnk();
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnl(int texture, int internalformat, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnm(int texture, int target, int internalformat, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnn(int texture, int internalformat, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fno(int texture, int target, int internalformat, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnp(int texture, int target, int level, int internalformat, int width, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnq(int texture, int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnr(int texture, int target, int level, int internalformat, int width, int height, int depth, int border, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fns(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnt(int texture, int layer, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int memory, long offset, byte commit);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnu(int texture, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnv(int texture, int target, int pname, float param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnw(int texture, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnx(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fny(int texture, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fnz(int texture, int target, int pname, int param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foa(int texture, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fob(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foc(int texture, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fod(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foe(int texture, int pname, IntPtr param);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fof(int texture, int target, int pname, IntPtr @params);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fog(int texture, int target, int renderbuffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foh(int texture, int levels, int internalformat, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foi(int texture, int target, int levels, int internalformat, int width);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foj(int texture, int levels, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fok(int texture, int target, int levels, int internalformat, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fol(int texture, int samples, int internalformat, int width, int height, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fom(int texture, int target, int samples, int internalformat, int width, int height, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fon(int texture, int levels, int internalformat, int width, int height, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foo(int texture, int target, int levels, int internalformat, int width, int height, int depth);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fop(int texture, int samples, int internalformat, int width, int height, int depth, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foq(int texture, int target, int samples, int internalformat, int width, int height, int depth, byte fixedsamplelocations);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fos(int texture, int level, int xoffset, int width, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fot(int texture, int target, int level, int xoffset, int width, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fou(int texture, int level, int xoffset, int yoffset, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fov(int texture, int target, int level, int xoffset, int yoffset, int width, int height, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fow(int texture, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fox(int texture, int target, int level, int xoffset, int yoffset, int zoffset, int width, int height, int depth, int format, int type, IntPtr pixels);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foy(int texture, int target, int origtexture, int internalformat, int minlevel, int numlevels, int minlayer, int numlayers);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void foz(int xfb, int index, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpa(int xfb, int index, int buffer, IntPtr offset, IntPtr size);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpb(int program, int count, IntPtr varyings, int bufferMode);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpc(int resultPath, int srcPath, int transformType, IntPtr transformValues);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpd(int location, double x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpe(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpf(int location, float v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpg(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fph(int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpi(int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpj(int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpk(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpl(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpm(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpn(int location, int v0);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpo(int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpp(int location, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpq(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpr(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fps(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpt(int location, double x, double y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpu(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpv(int location, float v0, float v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpw(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpx(int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpy(int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fpz(int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqa(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqb(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqc(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqd(int location, int v0, int v1);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqe(int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqf(int location, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqg(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqh(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqi(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqj(int location, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqk(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fql(int location, float v0, float v1, float v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqm(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqn(int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqo(int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqp(int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqq(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqr(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqs(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqt(int location, int v0, int v1, int v2);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqu(int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqv(int location, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqw(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqx(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqy(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fqz(int location, double x, double y, double z, double w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fra(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frb(int location, float v0, float v1, float v2, float v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frc(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frd(int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fre(int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frf(int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frg(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frh(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fri(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frj(int location, int v0, int v1, int v2, int v3);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frk(int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frl(int location, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frm(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frn(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fro(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frp(int program, int uniformBlockIndex, int uniformBlockBinding);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frq(int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frr(int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frs(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frt(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fru(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frv(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frw(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frx(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fry(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void frz(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsa(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsb(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsc(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsd(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fse(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsf(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsg(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsh(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsi(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsj(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsk(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsl(int location, int count, byte transpose, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsm(int shadertype, int count, IntPtr indices);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsn(int location, long value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fso(int location, int count, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte fsp(int target);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte fsq(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate byte fsr(int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fss(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fst(int pipeline, int stages, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsu(int type, int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsv(int program);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsw(int pipeline);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsx(int vaobj, int attribindex, int bindingindex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsy(int vaobj, int attribindex, int size, int type, byte normalized, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fsz(int vaobj, int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fta(int vaobj, int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftb(int vaobj, int bindingindex, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftc(int vaobj, int bindingindex, int buffer, IntPtr offset, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftd(int vaobj, int buffer, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fte(int vaobj, int buffer, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftf(int vaobj, int buffer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftg(int vaobj, int buffer, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fth(int vaobj, int buffer, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fti(int vaobj, int buffer, int texunit, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftj(int vaobj, int buffer, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftk(int vaobj, int buffer, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftl(int vaobj, int buffer, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftm(int vaobj, int attribindex, int bindingindex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftn(int vaobj, int index, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fto(int vaobj, int attribindex, int size, int type, byte normalized, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftp(int vaobj, int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftq(int vaobj, int buffer, int index, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftr(int vaobj, int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fts(int vaobj, int buffer, int index, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftt(int vaobj, int buffer, int index, int size, int type, byte normalized, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftu(int vaobj, int bindingindex, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftv(int vaobj, int bindingindex, int buffer, IntPtr offset, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftw(int vaobj, int first, int count, IntPtr buffers, IntPtr offsets, IntPtr strides);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftx(int vaobj, int buffer, int size, int type, int stride, IntPtr offset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fty(int index, double x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ftz(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fua(int index, float x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fub(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuc(int index, short x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fud(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fue(int index, double x, double y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuf(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fug(int index, float x, float y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuh(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fui(int index, short x, short y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuj(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuk(int index, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void ful(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fum(int index, float x, float y, float z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fun(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuo(int index, short x, short y, short z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fup(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuq(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fur(int index, double x, double y, double z, double w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fus(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fut(int index, float x, float y, float z, float w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuu(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuv(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuw(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fux(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuy(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fuz(int index, byte x, byte y, byte z, byte w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fva(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvb(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvc(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvd(int index, short x, short y, short z, short w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fve(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvf(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvg(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvh(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvi(int attribindex, int bindingindex);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvj(int index, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvk(int attribindex, int size, int type, byte normalized, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvl(int index, int size, int type, byte normalized, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvm(int index, int x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvn(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvo(int index, int x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvp(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvq(int index, int x, int y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvr(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvs(int index, int x, int y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvt(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvu(int index, int x, int y, int z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvv(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvw(int index, int x, int y, int z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvx(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvy(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fvz(int index, int x, int y, int z, int w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwa(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwb(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwc(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwd(int index, int x, int y, int z, int w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwe(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwf(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwg(int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwh(int index, int size, int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwi(int index, int size, int type, int stride, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwj(int index, double x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwk(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwl(int index, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwm(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwn(int index, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwo(int index, long x);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwp(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwq(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwr(int index, double x, double y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fws(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwt(int index, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwu(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwv(int index, long x, long y);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fww(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwx(int index, double x, double y, double z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwy(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fwz(int index, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxa(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxb(int index, long x, long y, long z);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxc(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxd(int index, double x, double y, double z, double w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxe(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxf(int index, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxg(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxh(int index, long x, long y, long z, long w);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxi(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxj(int attribindex, int size, int type, int relativeoffset);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxk(int index, int size, int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxl(int index, int size, int type, int stride, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxm(int index, int type, byte normalized, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxn(int index, int type, byte normalized, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxo(int index, int type, byte normalized, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxp(int index, int type, byte normalized, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxq(int index, int type, byte normalized, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxr(int index, int type, byte normalized, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxs(int index, int type, byte normalized, int value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxt(int index, int type, byte normalized, IntPtr value);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxu(int index, int size, int type, byte normalized, int stride, IntPtr pointer);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxv(int bindingindex, int divisor);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxw(int size, int type, int stride);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxx(int x, int y, int width, int height);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxy(int first, int count, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fxz(int index, float x, float y, float w, float h);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fya(int index, IntPtr v);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyb(int index, float xcoeff, float ycoeff);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyc(int index, int swizzlex, int swizzley, int swizzlez, int swizzlew);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyd(IntPtr sync, int flags, long timeout);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fye(long vkSemaphore);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyf(int resultPath, int numPaths, IntPtr paths, IntPtr weights);
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	private delegate void fyg(int mode, int count, IntPtr box);
}
