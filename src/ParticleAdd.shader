// The base shader whose pass PADD the shaders built by CreateShaderParticleAdd use: additive and
// transparent, it draws _MainTex tinted by the vertex colour, _Color and _Alpha, masked by the alpha
// of _MaskTex. It runs only in the engine.
Shader "MyMobile/Particles/ParticleAdd" {
Properties {
	_Alpha ("Alpha", Color) = (0.5,0.5,0.5,0.5)
	_Color ("Color", Color) = (1,1,1,1)
	_MainTex ("Particle Texture", 2D) = "white" {}
	_MaskTex ("Mask", 2D) = "white" {}
}
SubShader {
	Tags { "Queue"="Transparent" "IgnoreProjector"="True" "RenderType"="Transparent" }
	Pass {
		Name "PADD"
		Blend SrcAlpha One
		Cull Off Lighting Off ZWrite Off
		CGPROGRAM
		#pragma vertex vert
		#pragma fragment frag
		#include "UnityCG.cginc"

		sampler2D _MainTex;
		sampler2D _MaskTex;
		float4 _MainTex_ST;
		fixed4 _Color;
		fixed4 _Alpha;

		struct v2f {
			float4 pos : SV_POSITION;
			float2 uv : TEXCOORD0;
			fixed4 color : COLOR;
		};

		v2f vert (appdata_full v) {
			v2f o;
			o.pos = UnityObjectToClipPos(v.vertex);
			o.uv = TRANSFORM_TEX(v.texcoord, _MainTex);
			o.color = v.color;
			return o;
		}

		fixed4 frag (v2f i) : SV_Target {
			return 2.0 * i.color * _Color * _Alpha * tex2D(_MainTex, i.uv) * tex2D(_MaskTex, i.uv).a;
		}
		ENDCG
	}
}
}
