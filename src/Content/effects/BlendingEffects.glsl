#ifdef GL_ES
precision mediump float;
precision mediump int;
#endif

uniform vec4 ps_uniforms_vec4[3];
#define Intensity ps_uniforms_vec4[0].x
#define Saturation ps_uniforms_vec4[1].x
#define Brightness ps_uniforms_vec4[2].x
vec4 ps_r0;
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	ps_r0 = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
	float luminance = dot(ps_r0.rgb, vec3(0.299, 0.587, 0.114));
	ps_r0.rgb = mix(vec3(luminance), ps_r0.rgb, Saturation) * Brightness * Intensity;
	gl_FragColor = ps_r0;
}
